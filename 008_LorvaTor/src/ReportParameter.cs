using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace LorvaTor
{
    /// <summary>
    /// A parameter of a report definition. It equals its name, so that ReportInstance's parameter
    /// list answers Contains and IndexOf for a name (Expression).
    /// </summary>
    public class ReportParameter
    {
        public class ParameterResult
        {
            public ArrayList values = new ArrayList();
        }

        public string Name = "";
        /// <summary>
        /// The definition's DataType; Expression sets "STRING" where it passes a label.
        /// </summary>
        public string DataType = "";
        /// <summary>
        /// The definition's default values: constants, or expressions starting with "=".
        /// </summary>
        public ArrayList DefaultValues = new ArrayList();
        public Collection<ParameterValue> ValidValues = new Collection<ParameterValue>();

        private ReportInstance reportinstance;

        public ReportParameter(ReportInstance reportinstance)
        {
            this.reportinstance = reportinstance;
        }

        /// <summary>
        /// The report's values of the parameter: its default values, an expression among them
        /// evaluated against the report.
        /// </summary>
        public ParameterResult GetValue()
        {
            ParameterResult pr = new ParameterResult();
            foreach (string value in DefaultValues)
            {
                if (value.StartsWith("="))
                {
                    Expression e = new Expression(ref reportinstance, value);
                    pr.values.Add(e.CompileAndExecute());
                }
                else
                {
                    pr.values.Add(value);
                }
            }
            return pr;
        }

        /// <summary>
        /// The label of each value, as the valid values give it, else the value itself.
        /// </summary>
        public ArrayList GetLabel()
        {
            ArrayList labels = new ArrayList();
            foreach (object value in GetValue().values)
            {
                labels.Add(FindLabel(Convert.ToString(value)));
            }
            return labels;
        }

        private string FindLabel(string value)
        {
            foreach (ParameterValue pv in ValidValues)
            {
                if (pv.Value == value)
                    return pv.Label;
            }
            return value;
        }

        public override bool Equals(object obj)
        {
            if (obj is string)
                return Name == (string)obj;
            ReportParameter rp = obj as ReportParameter;
            return rp != null && rp.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
