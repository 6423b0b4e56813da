/*
 * Holds one trigger record: a type, an ID, text content, an enabled flag and an item ID, plus the
 * object the action targets and a recompute flag.
 */
using SybeZa.CommonFunction;

namespace SybeZa.CommonFunction
{
    public class ActionData
    {
        /// <summary>
        /// TrigerType and actionType share this one storage, so setting either one changes both.
        /// </summary>
        public ActionType TrigerType { get; set; }
        public string ID { get; set; }
        public string Content { get; set; }
        public bool IsEnable { get; set; }
        public string ItemLID { get; set; }
        /// <summary>
        /// TrigerType under the name the XML files use.
        /// </summary>
        public ActionType actionType { get => TrigerType; set => TrigerType = value; }
        /// <summary>
        /// The control the action acts on.
        /// </summary>
        public object data { get; set; }
        public bool reCompute { get; set; }
        public ActionData()
        {

        }
        public ActionData(string id)
        {
            this.ID = id;
        }
        /// <summary>
        /// Only this constructor sets IsEnable to true; the other two leave it false.
        /// </summary>
        public ActionData(ActionType trigerType, string id, object data)
        {
            this.TrigerType = trigerType;
            this.ID = id;
            this.data = data;
            IsEnable = true;
        }
    }
}
