/*
 * Defines the detector states, each tagged with a Name attribute, and an extension that turns a
 * state into display text by looking that name up in the Messages resources, falling back to the
 * enum's own name.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.MotionDetection
{
    /// <summary>
    /// Defines possible states of <see cref="MotionDetector"/>.
    /// </summary>
    public enum MotionDetectorState
    { 
        /// <summary>
        /// Always on.
        /// </summary>
        [Name("On")]
        On = 0,

        /// <summary>
        /// Always off.
        /// </summary>
        [Name("Off")]
        Off = 1,

        /// <summary>
        /// Switches on and off accordingly to scheduler.
        /// </summary>
        [Name("Scheduled")]
        Scheduled = 2,

        [Name("NotConfigured")]
        NotConfigured = 3
    }

    public static class MotionDetectorStateExtensions
    {
        #region Extension methods

        public static string GetName(this MotionDetectorState state)
        {
            string name = state.ToString();

            try
            {
                // For an undefined value such as (MotionDetectorState)7, ToString gives "7" and
                // GetMember finds nothing, so [0] throws; the catch publishes it and "7" is
                // returned.
                MemberInfo memberInfo = state.GetType().GetMember(name)[0];
                object[] attributes = memberInfo.GetCustomAttributes(typeof(NameAttribute), false);
                object firstAttribute = attributes.Where(a => a.GetType() == typeof(NameAttribute)).FirstOrDefault();

                // A missing resource gives null, which fails the is-string test and falls through
                // to the enum name.
                if (firstAttribute != null && Messages.ResourceManager.GetString(((NameAttribute)firstAttribute).Name) is string nameText)
                {
                    return nameText;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }

            return name;
        }        
        #endregion 
    }
}
