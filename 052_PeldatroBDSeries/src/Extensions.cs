namespace Peldatro.BDSeries
{
    public static class Extensions
    {
        public static BDJointCommandsMessage SetFlag(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            BDJointCommandsMessage newValue = value;
            foreach (BDJointCommandsMessage flag in flags)
            {
                newValue |= flag;
            }
            return newValue;
        }

        public static BDJointCommandsMessage RemoveFlag(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            BDJointCommandsMessage newValue = value;
            foreach (BDJointCommandsMessage flag in flags)
            {
                if (newValue.HasFlag(flag))
                {
                    newValue ^= flag;
                }
            }
            return newValue;
        }

        public static bool HasFlagOR(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            foreach (var flag in flags)
            {
                if (value.HasFlag(flag))
                    return true;
            }
            return false;
        }

        public static bool HasFlagAND(this BDJointCommandsMessage value, params BDJointCommandsMessage[] flags)
        {
            foreach (var flag in flags)
            {
                if (!value.HasFlag(flag))
                    return false;
            }
            return true;
        }
    }
}
