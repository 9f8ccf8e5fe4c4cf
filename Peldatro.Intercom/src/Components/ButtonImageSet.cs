/*
 * Picks the bitmaps a skinned button draws in each of its states. GetImageSet builds a new set for
 * one button kind and fills its state properties from either the small-size or the full-size
 * resource images. The private constructor leaves that factory as the only way to get an instance.
 * GetExtraButtonPreview and GetExtraButtonPreviews return only full-size normal images, either for
 * one kind or for the five non-talk kinds together with their captions.
 */
using Peldatro.Intercom.Properties;
using System.Drawing;

namespace Peldatro.Intercom.Components
{
    public class ButtonImageSet
    {
        /// <summary>
        /// Private, so instances come only from GetImageSet, which fills the properties through
        /// their private setters.
        /// </summary>
        private ButtonImageSet() { }

        public Image ImageInactive { get; private set; }

        public Image ImageNormal { get; private set; }

        public Image ImageMouseOver { get; private set; }

        public Image ImagePressed { get; private set; }

        /// <summary>
        /// Assigned only for Talk, in both sizes; for every other kind it stays null, so a caller
        /// drawing this state has to handle a missing image.
        /// </summary>
        public Image ImageClampedOver { get; private set; }


        /// <summary>
        /// Each call returns a distinct set object, and forSmall chooses which resource family is
        /// read. A value not covered by the switch leaves all five images null; for example,
        /// GetImageSet((ButtonsImageSets)99, true) returns a set whose properties are all null.
        /// </summary>
        public static ButtonImageSet GetImageSet(ButtonsImageSets which, bool forSmall)
        {
            ButtonImageSet set = new ButtonImageSet();
            // Both branches list the same six kinds in the same order, so a new kind must be added
            // to both, or it gets null images in the size that lacks it.
            if (forSmall)
            {
                switch (which)
                {
                    // Talk is the only kind that also gets a ClampedOver image.
                    case ButtonsImageSets.Talk:
                        set.ImageInactive = Resources.TalkInactive_ForSmall;
                        set.ImageNormal = Resources.TalkNormal_ForSmal;
                        set.ImageMouseOver = Resources.TalkOver_ForSmal;
                        set.ImagePressed = Resources.TalkPressed_ForSmal;
                        set.ImageClampedOver = Resources.TalkPressedOver_ForSmal;
                        break;
                    case ButtonsImageSets.Open:
                        set.ImageInactive = Resources.OpenInactive_ForSmal;
                        set.ImageNormal = Resources.OpenNormal_ForSmal;
                        set.ImageMouseOver = Resources.OpenOverForSmall;
                        set.ImagePressed = Resources.OpenPressedForSmall;
                        break;
                    case ButtonsImageSets.Alarm:
                        set.ImageInactive = Resources.AlarmInactiveForSmall;
                        set.ImageNormal = Resources.AlarmNormalForSmall;
                        set.ImageMouseOver = Resources.AlarmOverForSmall;
                        set.ImagePressed = Resources.AlarmPressedForSmall;
                        break;
                    case ButtonsImageSets.Barrier:
                        set.ImageInactive = Resources.BarriersInactiveForSmall;
                        set.ImageNormal = Resources.BarriersNormalForSmall;
                        set.ImageMouseOver = Resources.BarriersOverForSmall;
                        set.ImagePressed = Resources.BarriersPressedForSmall;
                        break;
                    case ButtonsImageSets.Gate:
                        set.ImageInactive = Resources.GatesInactiveForSmall;
                        set.ImageNormal = Resources.GatesNormalForSmall;
                        set.ImageMouseOver = Resources.GatesOverForSmall;
                        set.ImagePressed = Resources.GatesPressedForSmall;
                        break;
                    case ButtonsImageSets.Light:
                        set.ImageInactive = Resources.LampInactiveForSmall;
                        set.ImageNormal = Resources.LampNormalForSmall;
                        set.ImageMouseOver = Resources.LampOverForSmall;
                        set.ImagePressed = Resources.LampPressedForSmall;
                        break;
                } //switch
            }
            else
            {
                switch (which)
                {
                    case ButtonsImageSets.Talk:
                        set.ImageInactive = Resources.TalkInactive;
                        set.ImageNormal = Resources.TalkNormal;
                        set.ImageMouseOver = Resources.TalkOver;
                        set.ImagePressed = Resources.TalkPressed;
                        set.ImageClampedOver = Resources.TalkPressedOver;
                        break;
                    case ButtonsImageSets.Open:
                        set.ImageInactive = Resources.OpenInactive;
                        set.ImageNormal = Resources.OpenNormal;
                        set.ImageMouseOver = Resources.OpenOver;
                        set.ImagePressed = Resources.OpenPressed;
                        break;
                    case ButtonsImageSets.Alarm:
                        set.ImageInactive = Resources.AlarmInactive;
                        set.ImageNormal = Resources.AlarmNormal;
                        set.ImageMouseOver = Resources.AlarmOver;
                        set.ImagePressed = Resources.AlarmPressed;
                        break;

                    case ButtonsImageSets.Barrier:
                        set.ImageInactive = Resources.BarriersInactive;
                        set.ImageNormal = Resources.BarriersNormal;
                        set.ImageMouseOver = Resources.BarriersOver;
                        set.ImagePressed = Resources.BarriersPressed;
                        break;
                    case ButtonsImageSets.Gate:
                        set.ImageInactive = Resources.GatesInactive;
                        set.ImageNormal = Resources.GatesNormal;
                        set.ImageMouseOver = Resources.GatesOver;
                        set.ImagePressed = Resources.GatesPressed;
                        break;
                    case ButtonsImageSets.Light:
                        set.ImageInactive = Resources.LampInactive;
                        set.ImageNormal = Resources.LampNormal;
                        set.ImageMouseOver = Resources.LampOver;
                        set.ImagePressed = Resources.LampPressed;
                        break;
                } //switch
            }
            return set;
        }

        /// <summary>
        /// Returns one full-size normal image for use as a preview. Talk has no case here and falls
        /// to default along with any unlisted value, so
        /// GetExtraButtonPreview(ButtonsImageSets.Talk) returns null.
        /// </summary>
        public static Image GetExtraButtonPreview(ButtonsImageSets which)
        {
            Image img = null;
            switch (which)
            {
                case ButtonsImageSets.Open:
                    img = Resources.OpenNormal;
                    break;
                case ButtonsImageSets.Alarm:
                    img = Resources.AlarmNormal;
                    break;
                case ButtonsImageSets.Barrier:
                    img = Resources.BarriersNormal;
                    break;
                case ButtonsImageSets.Gate:
                    img = Resources.GatesNormal;
                    break;
                case ButtonsImageSets.Light:
                    img = Resources.LampNormal;
                    break;
                default: break;
            }
            return img;
        }
        /// <summary>
        /// Fills an image array and a caption array of equal length that are paired by index: 0 is
        /// Open, followed by Alarm, Barriers, Gates and Lamp. Nothing here maps an index back to a
        /// ButtonsImageSets value, so a caller relying on position has to follow this fixed order.
        /// </summary>
        public static Image[] GetExtraButtonPreviews(out string[] captions)
        {
            captions = new string[5];
            Image[] images = new Image[5];
            // i advances only after each caption is stored, so every image and its caption share
            // an index; after the fifth pair i is 5, the length of both arrays.
            int i=0;
            images[i] = Resources.OpenNormal;
            captions[i++] = Messages.btOpenText;
            images[i] = Resources.AlarmNormal;
            captions[i++] = Messages.btAlarmText;
            images[i] = Resources.BarriersNormal;
            captions[i++] = Messages.btBarriersText;
            images[i] = Resources.GatesNormal;
            captions[i++] = Messages.btGatesText;
            images[i] = Resources.LampNormal;
            captions[i++] = Messages.btLampText;
            return images;
        }
    }
}
