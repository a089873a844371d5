/*
 * Builds SIAM request messages as XML documents with one root element, either get, put or exec, in
 * the si namespace, and returns them as text. A single XmlDocument and cached element fields are
 * shared across calls, so the public builders add to the same message. Each call creates any
 * missing elements on first use: the document first, then the root, then header, security and
 * values (or methods). After that it appends one child element for the property, value or
 * parameter. For exec messages, a method must be started before its parameters are added.
 * GetXMLString or PrintXml then reads out the result.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;


namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Holds one message under construction: the fields below stay null until their builder creates
    /// them, and later calls reuse them.
    /// </summary>
    public class MIKSiamXml
    {
        /// <summary>
        /// Static, so every instance shares one logger, and each constructor call reassigns it.
        /// </summary>
        protected static IXVEVO.Server.MIK.Logger.ILogger log;
        private XmlDocument doc;
        // Siam xml elements
        private string siamNamespaceURI = "http://frameworks.hp.com/siam";
        private string siamPrefix = "si";

        private XmlElement get;
        private XmlElement put;
        private XmlElement exec;
        private XmlElement header;
        private XmlElement security;
        private XmlElement values;
        private XmlElement methods;
        private XmlElement method;
        private XmlElement parameters;

        // Constructor
        public MIKSiamXml()
        {
            // Sets every element field to null so the first builder call starts a fresh document.
            log = IXVEVO.Server.MIK.Logger.LogService.GetInstance();
            doc = null;
            get = null;
            put = null;
            exec = null;
            header = null;
            security = null;
            values = null;
            methods = null;
            method = null;
            parameters = null;
        }

        /// <summary>
        /// Needs a document to exist: doc stays null until a builder runs. Reparsing through
        /// XDocument gives indented output, and XDocument.ToString leaves out the XML declaration.
        /// </summary>
        public void PrintXml()
        {
            string formattedString = System.Xml.Linq.XDocument.Parse(this.doc.OuterXml).ToString();

            System.Console.WriteLine(formattedString);
        }

        /// <summary>
        /// Returns the unindented markup, declaration included, or an empty string when nothing has
        /// been built yet.
        /// </summary>
        public string GetXMLString()
        {
            if (null != this.doc)
            {
                return this.doc.OuterXml;
            }
            return "";
        }

        private XmlElement CreateElement( string xmlElementName)
        {
            return this.doc.CreateElement(this.siamPrefix, xmlElementName, this.siamNamespaceURI);
        }

        /// <summary>
        /// Each call adds one get_value under the shared values element. For example, calls for "A"
        /// and then "B" give one si:get with two si:get_value entries, in that order.
        /// </summary>
        public void CreateSiamGetXml(string propertyName)
        {
            // Parents are created top-down, so header, security and values land under the root in
            // that order.
            if (null == this.doc)
            {
                this.CreateXmlDocument();
            }
            if (null == this.get)
            {
                this.get = this.CreateGet();
            }
            if (null == this.header)
            {
                this.header = this.CreateHeader(this.get);
            }
            if (null == this.security)
            {
                this.security = this.CreateSecurity(this.get);
            }
            if (null == this.values)
            {
                this.values = this.CreateValues(this.get);
            }
            this.CreateGetValue(this.values, propertyName);
        }

        /// <summary>
        /// With an empty password, values has no attribute. Otherwise the password text goes into a
        /// withPassword attribute, for example withPassword="x" for password "x".
        /// </summary>
        private void CreateSiamPutXml(string password = "")
        {
            if (null == this.doc)
            {
                this.CreateXmlDocument();
            }
            if (null == this.put)
            {
                this.put = this.CreatePut();
            }
            if (null == this.header)
            {
                this.header = this.CreateHeader(this.put);
            }
            if (null == this.security)
            {
                this.security = this.CreateSecurity(this.put);
            }
            if (null == this.values)
            {
                if (password.Equals(""))
                { 
                    this.values = this.CreateValues(this.put);
                }
                else
                {
                    this.values = this.CreateValues(this.put, password);
                }
            }
            
        }

        /// <summary>
        /// Same build order as the plain put, but values is marked withRollBack="false".
        /// </summary>
        private void CreateSiamPutXmlWithRollBack()
        {
            if (null == this.doc)
            {
                this.CreateXmlDocument();
            }
            if (null == this.put)
            {
                this.put = this.CreatePut();
            }
            if (null == this.header)
            {
                this.header = this.CreateHeader(this.put);
            }
            if (null == this.security)
            {
                this.security = this.CreateSecurity(this.put);
            }
            if (null == this.values)
            {
                this.values = this.CreateValuesWithRollBack(this.put,"false");
            }

        }

        /// <summary>
        /// Makes sure the put structure exists, then appends one put_value carrying an interpretAs
        /// type.
        /// </summary>
        public void CreateSiamPutXml(string propertyName, Object propertyValue, string typeValue)
        {
            this.CreateSiamPutXml("");
            this.CreatePutValue(this.values, propertyName, propertyValue, typeValue);
        }

        public void CreateSiamPutXml(string propertyName, Object propertyValue)
        {
            if (null == this.doc || null == this.put || null != this.values)
            {
                this.CreateSiamPutXml("");
            }

            this.CreatePutValue(this.values, propertyName, propertyValue);
            


        }

        /// <summary>
        /// Each entry in the dictionary list for propertyName becomes a BeamParam under the new
        /// put_value.
        /// </summary>
        public void CreateSiamPutXMLWithRollBack(Dictionary<string, List<authStringProperties>> propertyAuthString, string propertyName, Object propertyValue, string typeValue)
        {
            if (null == this.doc || null == this.put || null != this.values)
            {
                this.CreateSiamPutXmlWithRollBack();
            }

            this.CreatePutValue(this.values, propertyAuthString, propertyName, propertyValue, typeValue);
        }

        public void CreateSiamPutXmlWithPassword(string propertyName, Object propertyValue, string typeValue, string password)
        {
            if (null == this.doc || null == this.put || null != this.values)
            {
                if (password.Equals(""))
                {
                    this.CreateSiamPutXml("");
                }
                else
                {
                    this.CreateSiamPutXml(password);
                }
            }

            this.CreatePutValue(this.values, propertyName, propertyValue, typeValue);
        }

        public void CreateSiamPutXmlWithPassword(string propertyName, Object propertyValue,string password)
        {
            if (null == this.doc || null == this.put || null != this.values)
            {
                if (password.Equals(""))
                {
                    this.CreateSiamPutXml("");
                }
                else
                {
                    this.CreateSiamPutXml(password);
                }
            }

            this.CreatePutValue(this.values, propertyName, propertyValue);
        }

        /// <summary>
        /// Shared setup for exec messages. Values is not used here: methods takes its place under
        /// the root.
        /// </summary>
        private void CreateSiamExecXml()
        {
            if (null == this.doc)
            {
                this.CreateXmlDocument();
            }
            if (null == this.exec)
            {
                this.exec = this.CreateExec();
            }
            if (null == this.header)
            {
                this.header = this.CreateHeader(this.exec);
            }
            if (null == this.security)
            {
                this.security = this.CreateSecurity(this.exec);
            }
            if (null == this.methods)
            {
                this.methods = this.CreateMethods(this.exec);
            }
        }

        /// <summary>
        /// Every call appends a new method under the shared methods element. Clearing parameters
        /// makes the next parameter call open a params element under this new method rather than
        /// the previous one.
        /// </summary>
        public void CreateSiamExecXml(string methodName)
        {
            this.CreateSiamExecXml();
            this.method = this.CreateMethod(this.methods, methodName);
            this.parameters = null;
        }

        /// <summary>
        /// Returns without adding anything if no method has been started, so
        /// CreateSiamExecXml(methodName) must come first.
        /// </summary>
        public void CreateSiamExecXmlMethodParameter(string propertyName, Object propertyValue, string typeValue)
        {
            this.CreateSiamExecXml();
            if (null == this.parameters)
            {
                if (null == this.method)
                {
                    return;
                }
                this.parameters = this.CreateParams(this.method);
            }
            this.CreateParam(this.parameters, propertyName, propertyValue, typeValue);
        }

        /// <summary>
        /// Same as the typed overload, except the param gets no interpretAs attribute.
        /// </summary>
        public void CreateSiamExecXmlMethodParameter(string propertyName, Object propertyValue)
        {
            this.CreateSiamExecXml();
            if (null == this.parameters)
            {
                if (null == this.method)
                {
                    return;
                }
                this.parameters = this.CreateParams(this.method);
            }
            this.CreateParam(this.parameters, propertyName, propertyValue);
        }


        public void CreateSiamExecXml(string propertyName, Object propertyValue)
        {
            this.CreateSiamPutXml("");
            this.CreatePutValue(this.values, propertyName, propertyValue);
        }

        // Creates a base xml document.
        public void  CreateXmlDocument()
        {
            // Replaces any earlier document. The cached element fields are not cleared here, so
            // they still point into the old document.
            this.doc = new XmlDocument();
            XmlDeclaration xmldecl;
            // Version 1.0 with utf-8 encoding; passing a null for the standalone attribute leaves it out.
            xmldecl = this.doc.CreateXmlDeclaration("1.0", "utf-8", null);

            //Insert the declaration before the root node:
            XmlElement root = this.doc.DocumentElement;
            // A new document has no DocumentElement, so this reference is null and InsertBefore
            // appends the declaration as the first child. The root added later follows it.
            this.doc.InsertBefore(xmldecl, root);
        }

        // Creates a "get" element
        public XmlElement CreateGet()
        {
            XmlElement get = this.CreateElement("get");
            // An XmlDocument accepts only one document element, so one instance can carry only one
            // root among get, put and exec.
            this.doc.AppendChild(get);
            // Sets the namespace attributes on the element just appended, since it is now
            // DocumentElement.
            this.doc.DocumentElement.SetAttribute("xmlns:si", "http://frameworks.hp.com/siam");
            this.doc.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            this.doc.DocumentElement.SetAttribute("xmlns:schemaLocation", "http://frameworks.hp.com/siam.xsd");
            return get;
        }

        // Creates a "put" element
        public XmlElement CreatePut()
        {
            XmlElement put = this.CreateElement("put");
            // Same root setup as CreateGet, with a put root.
            this.doc.AppendChild(put);
            this.doc.DocumentElement.SetAttribute("xmlns:si", "http://frameworks.hp.com/siam");
            this.doc.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            this.doc.DocumentElement.SetAttribute("xmlns:schemaLocation", "http://frameworks.hp.com/siam.xsd");

            return put;
        }
        
        // Creates a "Exec" element
        public XmlElement CreateExec()
        {
            XmlElement exec = this.CreateElement("exec");
            // Same root setup as CreateGet, with an exec root.
            this.doc.AppendChild(exec);
            this.doc.DocumentElement.SetAttribute("xmlns:si", "http://frameworks.hp.com/siam");
            this.doc.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            this.doc.DocumentElement.SetAttribute("xmlns:schemaLocation", "http://frameworks.hp.com/siam.xsd");

            return exec;
        }

        //Creates header element under the passed parent xml element.
        public XmlElement CreateHeader( XmlElement parentNode)
        {
            // Adds an empty header element.
            XmlElement header = this.CreateElement("header");
            parentNode.AppendChild(header);
            return header;
        }

        public XmlElement CreateSecurity( XmlElement parentNode)
        {
            // The security element always gets one empty blob child.
            XmlElement security = this.CreateElement("security");
            parentNode.AppendChild(security);
            XmlElement blob = this.CreateElement("blob");
            security.AppendChild(blob);
            return security;
        }

        /// <summary>
        /// Used for get messages and for puts without a password.
        /// </summary>
        public XmlElement CreateValues( XmlElement parentNode)
        {
            XmlElement values = this.CreateElement("values");
            parentNode.AppendChild(values);
            return values;
        }

        /// <summary>
        /// The attribute is written verbatim, so the value appears as plain text in the output.
        /// </summary>
        public XmlElement CreateValues(XmlElement parentNode, String withPassword)
        {
            XmlElement values = this.CreateElement("values");
            parentNode.AppendChild(values);
            values.SetAttribute("withPassword", withPassword);
            return values;
        }

        /// <summary>
        /// The caller passes the attribute text, which CreateSiamPutXmlWithRollBack sets to
        /// "false".
        /// </summary>
        public XmlElement CreateValuesWithRollBack(XmlElement parentNode, String rollback)
        {
            XmlElement values = this.CreateElement("values");
            parentNode.AppendChild(values);
            values.SetAttribute("withRollBack", rollback);
            return values;
        }

        /// <summary>
        /// The property is named only through an attribute: the element has no text content.
        /// </summary>
        public void CreateGetValue(XmlElement values, string propertyName)
        {
            XmlElement get_value = this.CreateElement("get_value");
            values.AppendChild(get_value);
            get_value.SetAttribute("name", propertyName);
        }

        public void CreatePutValue(XmlElement values, Dictionary<string, List<authStringProperties>> propertyAuthString, string propertyName, dynamic propertyValue, string typeValue)
        {

            // Any failure is logged and swallowed, so the caller gets no signal.
            try
            {
                XmlElement put_value = this.CreateElement("put_value");
                // The put_value is appended before the lookup below. If the dictionary has no key
                // for propertyName, the KeyNotFoundException is caught and an empty BeamParams
                // element is left in place.
                values.AppendChild(put_value);
                put_value.SetAttribute("name", propertyName);
                put_value.SetAttribute("interpretAs", typeValue);
                // Unlike the other put overloads, the value goes into a Value attribute rather
                // than the element text.
                put_value.SetAttribute("Value", propertyValue);

                XmlElement BeamParams = this.CreateElement("BeamParams"); ;
                put_value.AppendChild(BeamParams);

                foreach (authStringProperties tempValue in propertyAuthString[propertyName])
                {
                    // CreateBEAMPutValue returns the same container it was given, so each entry
                    // appends another BeamParam to this one element.
                    BeamParams = CreateBEAMPutValue(BeamParams, tempValue.actualBIOSName, tempValue.actualBIOSValue, tempValue.authString);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
            }

        }


        /// <summary>
        /// Each BeamParam holds the name and authString as attributes and the value as its text.
        /// Any failure is logged and null is returned.
        /// </summary>
        public XmlElement CreateBEAMPutValue(XmlElement BeamParams ,string propertyName, string propertyValue, string valueAuthString)
        {
            try
            {

                XmlElement BeamParam = this.CreateElement("BeamParam");
                BeamParams.AppendChild(BeamParam);
                BeamParam.SetAttribute("name", propertyName);
                BeamParam.SetAttribute("authString", valueAuthString);
                // string.Format turns a null value into empty text rather than throwing.
                BeamParam.InnerText = string.Format("{0}", propertyValue);

                return BeamParams;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return null;
            }
            
        }


        /// <summary>
        /// string.Format writes the value as text, for example 5 becomes "5" and true becomes
        /// "True". This overload does not catch exceptions.
        /// </summary>
        public void CreatePutValue(XmlElement values, string propertyName, Object propertyValue, string typeValue)
        {
            XmlElement put_value = this.CreateElement("put_value");
            values.AppendChild(put_value);
            put_value.SetAttribute("name", propertyName);
            put_value.SetAttribute("interpretAs", typeValue);
            put_value.InnerText = string.Format("{0}", propertyValue);
        }

        /// <summary>
        /// Same as the typed overload without interpretAs, but errors are logged instead of raised.
        /// </summary>
        public void CreatePutValue(XmlElement values, string propertyName, Object propertyValue)
        {
            try
            {
                XmlElement put_value = this.CreateElement("put_value");
                values.AppendChild(put_value);
                put_value.SetAttribute("name", propertyName);

                
                put_value.InnerText = string.Format("{0}", propertyValue);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
            }
        }




        /// <summary>
        /// Container for all method entries of one exec message.
        /// </summary>
        public XmlElement CreateMethods( XmlElement parentNode)
        {
            XmlElement methods = this.CreateElement("methods");
            parentNode.AppendChild(methods);
            return methods;
        }

        /// <summary>
        /// The method name is stored only in the name attribute.
        /// </summary>
        public XmlElement CreateMethod( XmlElement methods,  string methodName)
        {
            XmlElement method = this.CreateElement("method");
            methods.AppendChild(method);
            method.SetAttribute("name", methodName);
            return method;
        }

        /// <summary>
        /// Holds the param entries of one method.
        /// </summary>
        public XmlElement CreateParams( XmlElement method)
        {
            XmlElement parameters = this.CreateElement("params");
            method.AppendChild(parameters);
            return parameters;
        }

        public void CreateParam( XmlElement parameters,  string propertyName,  dynamic propertyValue,  string typeValue)
        {
            XmlElement param = this.CreateElement("param");
            parameters.AppendChild(param);
            param.SetAttribute("name", propertyName);
            param.SetAttribute("interpretAs", typeValue);
            // The cast to object makes the call bind to Format(string, object) at compile time
            // instead of going through dynamic dispatch at run time.
            param.InnerText = string.Format("{0}", (object)propertyValue);
        }

        /// <summary>
        /// Same as the typed overload, but without the interpretAs attribute.
        /// </summary>
        public void CreateParam( XmlElement parameters,  string propertyName,  dynamic propertyValue)
        {
            XmlElement param = this.CreateElement("param");
            parameters.AppendChild(param);
            param.SetAttribute("name", propertyName);
            param.InnerText = string.Format("{0}", (object)propertyValue);
        }
    }
}
