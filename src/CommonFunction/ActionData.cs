using SybeZa.CommonFunction;

namespace SybeZa.CommonFunction
{
    public class ActionData
    {
        public ActionType TrigerType { get; set; }
        public string ID { get; set; }
        public string Content { get; set; }
        public bool IsEnable { get; set; }
        public string ItemLID { get; set; }
        public ActionData()
        {

        }
        public ActionData(string id)
        {
            this.ID = id;
        }
        /// <summary>
        /// Only this constructor sets IsEnable to true. The other constructors leave it false.
        /// </summary>
        public ActionData(ActionType trigerType, string id, object data)
        {
            this.TrigerType = trigerType;
            this.ID = id;
            IsEnable = true;
        }
    }
}
