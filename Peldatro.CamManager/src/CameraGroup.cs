/*
 * Holds a serializable, named and numbered list of cameras, shows its name as its text, and tests
 * membership by device identity rather than by object reference.
 */
using System;
using System.Collections.Generic;
using Peldatro.Camera;

namespace Peldatro.CamManager
{
    [Serializable()]
    public class CameraGroup : List<IAMCamera>
    {
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        public int GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        /// <summary>
        /// 그룹안에 해당 카메라가 포함되어 있는지
        /// </summary>
        public bool ContainCamera(IAMCamera item)
        {
            // A camera counts as present when both channel and MAC match, so a separate instance
            // of the same device is found.
            foreach (IAMCamera exist in this)
            {
                if (exist.conString.channel == item.conString.channel&&
                     VideoSource.ToolsClass.CompareMac(exist.MacAddress,item.MacAddress))
                {
                    return true;
                }
            }

            // An empty group or no match gives false.
            return false;
        }

        public override string ToString()
        {
            // Empty until a name is assigned.
            return groupName;
        }

        string groupName = "";
        int groupID;
    }
}
