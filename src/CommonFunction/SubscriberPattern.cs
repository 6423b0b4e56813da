/*
 * A model raises SubEvent through Notify, and each Observer subscribes its Response to one model
 * when it is constructed. Every subscribed Response receives the action type and the action data,
 * in subscription order.
 */
using SybeZa.CommonFunction;
using System.Runtime.CompilerServices;

namespace SybeZa.CommonFunction
{
    public abstract class ModelBase
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ModelBase()
        {
        }

        public delegate void SubEventHandler(ActionType actionType, ActionData actionData);

        public event SubEventHandler SubEvent;

        /// <summary>
        /// 通知
        /// </summary>
        /// <param name="actionType"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected void Notify(ActionType actionType, ActionData actionData)
        {
            // With no subscribers the event is null, and calling it would throw.
            if (SubEvent != null)
            {
                SubEvent(actionType, actionData);
            }
        }

    }
    public abstract class Observer
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Observer(ModelBase childModel)
        {
            // From here on the model keeps a reference to this observer; nothing shown
            // unsubscribes it.
            childModel.SubEvent += new ModelBase.SubEventHandler(Response);
        }
        public abstract void Response(ActionType actionType, ActionData actionData);
    }
}
