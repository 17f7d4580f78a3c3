/*
 * Returns the value of the first parameter whose name equals pName exactly; a null list, no match
 * and a stored null value all give null.
 */
using System.Collections.Generic;

using _velrobex.lib.parameter;

namespace _velrobex.lib.parameter_manager
{
    public class ParameterManager
    {
        public static object getParameterValue(List<Parameter> pParameter, string pName)
        {
            object result = null;

            if (pParameter != null)
            {
                Parameter param = pParameter.Find((x) => { return (x.Name == pName); });
                if(param != null)
                {
                    result = param.Value;
                }
            }
            return result;
        }
    }
}
