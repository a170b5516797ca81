using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Welnonex.Flow
{
    /// <summary>
    /// 流程线配置
    /// </summary>
    public class FlowLine
    {
        /// <summary>
        /// 流程线ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 流程线类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 流程线开始节点id
        /// </summary>
        public string from { get; set; }
        /// <summary>
        /// 流程线到达节点id
        /// </summary>
        public string to { get; set; }
        /// <summary>
        /// 流程线名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 是否虚线
        /// </summary>
        public bool dash { get; set; }
        /// <summary>
        /// 流程线表达式
        /// </summary>
        public List<DataCompare> Compares { get; set; }
        /// <summary>
        /// 流程线表达式判断，用于流程跳转
        /// </summary>
        /// <param name="frmDataJson"></param>
        /// <returns></returns>
        public bool Compare(JObject frmDataJson)
        {
            // Every condition must hold for the line to pass. An empty or missing Compares list (the
            // designer saves lines without one) lets the line pass.
            bool pass = true;
            foreach (DataCompare dataCompare in Compares ?? new List<DataCompare>())
            {
                // For ">", "<", ">=" and "<=" both the condition value and the form field must parse
                // as decimal, or decimal.Parse throws; "=" and "!=" parse nothing, so text fields
                // compare too. A field missing from the form data also throws.
                bool text = dataCompare.Operation == DataCompare.Equal || dataCompare.Operation == DataCompare.NotEqual;
                decimal value = text ? 0 : decimal.Parse(dataCompare.Value);
                decimal fieldValue = text ? 0 : decimal.Parse(frmDataJson.GetValue(dataCompare.FieldName).ToString());
                switch (dataCompare.Operation)
                {
                    // "=" and "!=" compare the text, so "5" and "5.0" are not equal.
                    case "=":
                        pass &= dataCompare.Value == frmDataJson.GetValue(dataCompare.FieldName).ToString();
                        break;
                    case "!=":
                        pass &= dataCompare.Value != frmDataJson.GetValue(dataCompare.FieldName).ToString();
                        break;
                    // The form value is on the left of the operator. With Value "1000" and ">", a
                    // form value of 1500 passes.
                    case ">":
                        pass &= fieldValue > value;
                        break;
                    case "<":
                        pass &= fieldValue < value;
                        break;
                    case ">=":
                        pass &= fieldValue >= value;
                        break;
                    case "<=":
                        pass &= fieldValue <= value;
                        break;
                }
            }
            return pass;
        }
    }


    public class DataCompare
    {
        /// <summary>
        /// 判断大于
        /// </summary>
        public const string Larger = ">";
        /// <summary>
        /// 判断小于
        /// </summary>
        public const string Less = "<";
        /// <summary>
        /// 判断大于等于
        /// </summary>
        public const string LargerEqual = ">=";
        /// <summary>
        /// 判断小于等于
        /// </summary>
        public const string LessEqual = "<=";
        /// <summary>
        /// 判断不等于
        /// </summary>
        public const string NotEqual = "!=";
        /// <summary>
        /// 判断等于
        /// </summary>
        public const string Equal = "=";
        /// <summary>
        /// 判断符
        /// </summary>
        public string Operation { get; set; }
        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 字段类型(字符或数值)
        /// </summary>
        public string FieldType { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }
    }
}
