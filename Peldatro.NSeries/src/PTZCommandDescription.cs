/*
 * Bundles a PTZ command string with the time it was sent, its PTZCommandType and the camera it
 * targets, as a mutable record with no behaviour of its own.
 */
using System;
using Peldatro.Camera;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Содержит информацию о команде
    /// </summary>
    class PTZCommandDescription
    {
        #region fields
        /// <summary>
        /// Visible only inside its assembly, as the class has no access modifier; Command starts as
        /// a literal, not null.
        /// </summary>
        private string command = "";
        /// <summary>
        /// Holds DateTime.MinValue until CommandTime is set.
        /// </summary>
        private DateTime commandTime;
        /// <summary>
        /// Starts at PTZCommandType.None until a caller assigns a type.
        /// </summary>
        private PTZCommandType type = PTZCommandType.None;
        private IAMCamera camera;
        #endregion

        #region properties
        /// <summary>
        /// Команда
        /// </summary>
        public string Command
        {
            get { return command; }
            set { command = value; }
        }
        /// <summary>
        /// Время отправки команды
        /// </summary>
        public DateTime CommandTime
        {
            get { return commandTime; }
            set { commandTime = value; }
        }
        /// <summary>
        /// Тип команда
        /// </summary>
        public PTZCommandType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public IAMCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Leaves every field at its default; callers fill the properties afterwards.
        /// </summary>
        public PTZCommandDescription() { }
        #endregion
    }
}
