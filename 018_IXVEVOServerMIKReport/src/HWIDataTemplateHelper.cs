/*
 * Builds four WPF DataTemplates at run time by parsing XAML strings, one for each column of a
 * report condition row: class picker, field picker, operator picker and value text box. Each
 * method creates its own ParserContext and maps the default WPF and x namespaces plus the prefixes
 * its markup uses: UsrCtrls for the searchable combo box assembly and local for converters in this
 * assembly. It then passes the string to XamlReader.Parse. A parse or type-resolution failure is
 * logged and the method returns null instead of throwing. The templates bind to properties of each
 * row's data context, such as ClassNameList, FieldList, ConditionList, Text and Field.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Class for creating data templates dynamically
    /// </summary>
    static class HWIDataTemplateHelper
    {
        /// <summary>
        /// Returns a template whose SearchableComboBox lists ClassNameList and writes the chosen
        /// item back to ClassName two-way. It declares no resources, so only the UsrCtrls prefix is
        /// needed besides the WPF defaults.
        /// </summary>
        public static DataTemplate GetClassDataTemplate()
        {
            try
            {
                // Attribute values use single quotes so the markup can sit inside a verbatim C#
                // string without escaping double quotes.
                string xmlString = @"<DataTemplate>                                  
                                   <UsrCtrls:SearchableComboBox                                       
                                    ItemsSource='{Binding ClassNameList}'
                                    SelectedItem='{Binding ClassName, Mode=TwoWay}'
                                    >
                                    </UsrCtrls:SearchableComboBox> 
                                   </DataTemplate>";
                ParserContext context = new ParserContext();
                // The type mapper is given no assembly names; each custom prefix below names its
                // assembly inside its clr-namespace mapping instead.
                context.XamlTypeMapper = new XamlTypeMapper(new string[] { });
                context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                // This prefix must match the one used in the markup; an unmapped prefix makes
                // Parse throw, and the catch then turns that into a null template.
                context.XmlnsDictionary.Add("UsrCtrls", "clr-namespace:WPFUserControls;assembly=IXVEVO.Server.MIK.UI.Controls");
                return (DataTemplate)XamlReader.Parse(xmlString, context);
            }
            catch (Exception ex)
            {
                // The error goes to the shared logger and the caller receives null rather than an
                // exception.
                LogService.GetInstance().Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the field template: the combo box shows each FieldList item by its Name property
        /// and binds the chosen item to Field two-way. IsEnabled is bound to the combo box's own
        /// ItemsSource through RelativeSource Self and passed through
        /// FieldsComboboxEnableConverter, so the enabled state follows whatever list is currently
        /// bound.
        /// </summary>
        public static DataTemplate GetFieldsDataTemplate()
        {
            try
            {
                string xmlString = @"<DataTemplate> 
                                        <DataTemplate.Resources>
                                            <local:FieldsComboboxEnableConverter x:Key='FieldsComboboxEnableConverter'/>
                                        </DataTemplate.Resources>
                                        <UsrCtrls:SearchableComboBox                                        
                                        ItemsSource='{Binding FieldList}'
                                        DisplayMemberPath='Name'
                                        SelectedItem='{Binding Field, Mode=TwoWay}'
                                        IsEnabled='{Binding ItemsSource, Converter={StaticResource FieldsComboboxEnableConverter},  RelativeSource={RelativeSource Self}}'
                                        >
                                        </UsrCtrls:SearchableComboBox>
                                    </DataTemplate>";
                ParserContext context = new ParserContext();
                context.XamlTypeMapper = new XamlTypeMapper(new string[] { });
                context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                // The converter resource in the template is declared under the local prefix, so
                // the markup cannot parse without this mapping.
                context.XmlnsDictionary.Add("local", "clr-namespace:IXVEVO.Server.MIK.Report;assembly=IXVEVO.Server.MIK.Report");
                context.XmlnsDictionary.Add("UsrCtrls", "clr-namespace:WPFUserControls;assembly=IXVEVO.Server.MIK.UI.Controls");
                return (DataTemplate)XamlReader.Parse(xmlString, context);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
                return null;
            }
        }


        /// <summary>
        /// Returns the operator template, a plain WPF ComboBox. Its resources merge
        /// ControlStyles.xaml from the controls assembly so that the StaticResource lookups for
        /// EnumDescriptionTemplate and ComboBoxHPStyle can resolve. IsEnabled follows the box's own
        /// ItemsSource through OperatorComboboxEnableConverter, the same pattern as the field
        /// template.
        /// </summary>
        public static DataTemplate GetConditionTemplate()
        {
            try
            {
                string xmlString = @"<DataTemplate>
                                    <DataTemplate.Resources>
                                        <ResourceDictionary>
                                            <ResourceDictionary.MergedDictionaries>
                                                <ResourceDictionary Source='/IXVEVO.Server.MIK.UI.Controls;component/ResourceDictionaryAssets/ControlStyles.xaml'/>
                                            </ResourceDictionary.MergedDictionaries>        
                                            <local:OperatorComboboxEnableConverter x:Key='OperatorComboboxEnableConverter'/>
                                        </ResourceDictionary>
                                    </DataTemplate.Resources>
                                    <ComboBox                        
                                          ItemTemplate='{StaticResource EnumDescriptionTemplate}'
                                          Style='{StaticResource ResourceKey=ComboBoxHPStyle}'
                                          ItemsSource='{Binding ConditionList}'
                                          SelectedItem='{Binding Condition, Mode=TwoWay}'
                                          IsEnabled='{Binding ItemsSource, Converter={StaticResource OperatorComboboxEnableConverter},  RelativeSource={RelativeSource Self}}'
                                          />
                            </DataTemplate> ";

                ParserContext context = new ParserContext();
                context.XamlTypeMapper = new XamlTypeMapper(new string[] { });
                context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                context.XmlnsDictionary.Add("local", "clr-namespace:IXVEVO.Server.MIK.Report;assembly=IXVEVO.Server.MIK.Report");
                context.XmlnsDictionary.Add("UsrCtrls", "clr-namespace:WPFUserControls;assembly=IXVEVO.Server.MIK.UI.Controls");
                return (DataTemplate)XamlReader.Parse(xmlString, context);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
                return null;
            }
        }


        /// <summary>
        /// Returns the value template: a TextBox bound two-way to Text. Unlike the combo box
        /// templates, its IsEnabled is derived from the row's Field value through
        /// ValueTextboxEnableConverter, so the value box reacts to the chosen field rather than to
        /// a list.
        /// </summary>
        public static DataTemplate GetInputValueTemplate()
        {
            try
            {
                string xmlString = @"<DataTemplate> 
                                        <DataTemplate.Resources>
                                            <local:ValueTextboxEnableConverter x:Key='ValueTextboxEnableConverter'/>
                                        </DataTemplate.Resources>
                                        <TextBox x:Name='txtValue'  MinHeight='20' HorizontalAlignment='Stretch'
                                         Text = '{Binding Text, Mode=TwoWay}'
                                         IsEnabled = '{Binding Field, Converter={StaticResource ValueTextboxEnableConverter}}'
                                         />
                                    </DataTemplate>";
                ParserContext context = new ParserContext();
                context.XamlTypeMapper = new XamlTypeMapper(new string[] { });
                context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                context.XmlnsDictionary.Add("local", "clr-namespace:IXVEVO.Server.MIK.Report;assembly=IXVEVO.Server.MIK.Report");
                // Only the default and local prefixes are mapped here, because this markup uses
                // only standard controls plus the local converter.
                return (DataTemplate)XamlReader.Parse(xmlString, context);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
                return null;
            }
        }
    }
}
