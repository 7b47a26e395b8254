namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Defines the icon, color and possibly audio that the message should play.
    /// </summary>
    public enum TecMessageBoxSeverity
    {
        /// <summary>
        ///     No message can be displayed.
        /// </summary>
        None = 0,

        /// <summary>
        /// This message should indicate something generally unimportant directed ONLY to developers or Admins
        /// </summary>
        Debug,

        /// <summary>
        ///     This message should indicate a serious error requiring clear attention from the user.
        /// </summary>
        Error,
        
        /// <summary>
        /// This message is sometimes a request to authorize a change but can just also be an information type message.
        /// </summary>
        Question,

        /// <summary>
        ///     This type of message may also indicate an error requiring attention but with lower priority.
        /// </summary>
        Warning,

        /// <summary>
        ///     This type of message is considered informational and should not indicate any required attention.
        /// </summary>
        Information
    }
}
