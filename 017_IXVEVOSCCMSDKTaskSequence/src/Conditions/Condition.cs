/*
 * Wraps an embedded SMS_TaskSequence_Condition object created from a WQL connection. Its Operands
 * array starts empty, so expression objects can be appended one by one and the finished object
 * handed out typed either as IResultObject or as object.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Collections.Generic;

namespace IXVEVO.SCCM.SDK.TaskSequence.Conditions
{
    public class Condition
    {
        readonly IResultObject action;

        public List<IResultObject> Operands { get => action.GetArrayItems("Operands"); set => action.SetArrayItems("Operands", value); }



        public Condition(WqlConnectionManager connection)
        {
            if (connection != null)
            {
                action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");
                Operands = new List<IResultObject>();
            }
        }

        public void AddExpression(IResultObject condition)
        {
            // Reads the whole array, appends the operand, and assigns the list back so the new
            // operand reaches the embedded object through SetArrayItems.
            List<IResultObject> operands = Operands;
            operands.Add(condition);
            Operands = operands;
        }

        public IResultObject GetConditionasIResultObject()
        {
            return action;
        }

        public object GetCondition()
        {
            return action;
        }


    }
}
