namespace CaoProv.LanroNor.NextageOpen
{
    /// <summary>
    /// 親オブジェクトタイプ
    /// </summary>
    public enum ParentObjectType
    {
        /// <summary>
        /// コントローラ
        /// </summary>
        Controller = 0,

        /// <summary>
        /// タスク
        /// </summary>
        Task,

        /// <summary>
        /// ロボット
        /// </summary>
        Robot,

        /// <summary>
        /// 拡張
        /// </summary>
        Extension,

        /// <summary>
        /// ファイル
        /// </summary>
        File
    }

    /// <summary>
    /// ROS トピックからメッセージを受信した時に生成する C# イベント用デリゲート
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void SubscribedEventHandler<T>(object sender, SubscribedEventArgs<T> e) where T : RosSharp.RosBridgeClient.Message;
}
