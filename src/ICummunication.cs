/*
 * Sets up a receiver and creates a progress message sender per process id.
 */
namespace SybeZa
{

    public interface ICummunication
    {
        void InitializeReciever();

        INewProcessISenderInterface CreateNewProcessSenderInterface(RemotingProgressControl remotingProgressControl, int processId);

        void Dispose();

        int GetResponsePort();
    }
}
