/*
 * Holds a two-level classification code, a major class and an optional minor class, and derives
 * from them the code value to store and a validity flag. The derived properties are excluded from
 * XML, so XmlSerializer writes and reads back only the two class strings.
 */
using SybeZa.CommonFunction.Log;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 流程引擎所使用的 Uniformat CODE 归类的 一二级分类数据 的源数据
    /// </summary>
    public class Uniformat_CodeData
    {
        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances when reading.
        /// </summary>
        public Uniformat_CodeData()
        {
        }

        public Uniformat_CodeData(string strBigClass, string strSmallClass)
        {
            this.strBigClass = strBigClass;
            this.strSmallClass = strSmallClass;
        }

        /// <summary>
        /// 大类
        /// </summary>
        public string strBigClass { get; set; }

        /// <summary>
        /// 小类
        /// </summary>
        public string strSmallClass { get; set; }


        /// <summary>
        /// 实际存储的代码
        /// </summary>
        [XmlIgnore()]
        public string strParamVal
        {
            get
            {
                // The finer code wins: major "B" with minor "B10" gives "B10", and with a null or
                // empty minor class it gives "B".
                if (string.IsNullOrEmpty(strSmallClass))
                    return strBigClass;
                else
                    return strSmallClass;
            }
        }

        /// <summary>
        /// 数据是否有效
        /// </summary>
        [XmlIgnore()]
        public bool bIsValid
        {
            get
            {
                // Only the major class decides validity; a null or empty major class is invalid
                // even when a minor class is set.
                if (string.IsNullOrEmpty(strBigClass))
                    return false;

                return true;
            }
        }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }


        /// <summary>
        /// 拷贝一份数据返回
        /// </summary>
        /// <returns></returns>
        public Uniformat_CodeData Clone()
        {
            // Both strings are immutable, so the copy is fully independent of this instance.
            return new Uniformat_CodeData()
            {
                strBigClass = this.strBigClass,
                strSmallClass = this.strSmallClass,
            };
        }
    }
}
