namespace SybeZa
{
    /// <summary>
    /// 进度条 信息发送接口
    /// </summary>
    public interface INewProcessISenderInterface
    {
     /// <summary>
     /// 发送消息
     /// </summary>
     /// <param name="information">信息</param>
     /// <returns> string </returns>
     string SendMessage(string information);

        /// <summary>
        /// Releases the sender's connection; it should not be used afterwards.
        /// </summary>
        void Dispose();

        /// <summary>
        /// 获取请求端口
        /// </summary>
        /// <returns>int</returns>
        int GetRequestPort();
    }
}
