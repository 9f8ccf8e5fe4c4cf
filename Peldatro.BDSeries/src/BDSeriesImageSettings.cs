/*
 * Holds a camera's image adjustments as MappedIntOption objects, each built lazily from a
 * MappingTable that is looked up by name. ParseDeviceResponse fills the options from a parsed
 * device reply keyed by lowercase dotted parameter names, then accepts them. GetRequestString
 * later turns only the visible, changed options into a query fragment. An option joins the shared
 * options list the first time its property is read, so AcceptChanges touches only options created
 * so far. Clone copies the values into a new instance that shares the same tables list.
 */
using Peldatro.Camera.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Peldatro.BDSeries
{
    [Serializable()]
    public class BDSeriesImageSettings : BaseImageSettings
    {
        /// <summary>
        /// Set once a reply carries ev instead of expcomp. It picks the EV key in GetRequestString
        /// and is never reset to false.
        /// </summary>
        bool isEv = false;
        private List<MappingTable> tables;
        /// <summary>
        /// This TV-system text is read by the exposure-compensation predicate, so it must be
        /// non-null whenever that predicate runs.
        /// </summary>
        private string tVSystemStr;

        public BDSeriesImageSettings(List<MappingTable> tables, string tvSystem)
        {
            this.tables = tables;
            this.tVSystemStr = tvSystem;
        }

        /// <summary>
        /// Reads the original's backing fields rather than its properties, so cloning does not
        /// force option creation on the original. Assigning through this copy's properties does
        /// create the matching options here.
        /// </summary>
        private BDSeriesImageSettings(BDSeriesImageSettings original)
        {
            // The list reference is shared, not copied.
            this.tables = original.tables;
            this.isEv = original.isEv;
            if (original.brightness != null)
                this.Brightness.Value = original.brightness.Value;
            if (original.contrast != null)
                this.Contrast.Value = original.contrast.Value;
            if (original.sharpness != null)
                this.Sharpness.Value = original.sharpness.Value;
            if (original.colorLevel != null)
                this.ColorLevel.Value = original.colorLevel.Value;
            if (original.hue != null)
                this.Hue.Value = original.hue.Value;
            if (original.exposureCompensation != null)
                this.ExposureCompensation.Value = original.exposureCompensation.Value;
            this.tVSystemStr = original.tVSystemStr;
        }

        /// <summary>
        /// The first read looks up the "brightness" table. FirstOrDefault yields null if the table
        /// is missing, and that null goes to MappedIntOption unchanged. The option is then updated
        /// and registered in options, and the other five properties follow the same pattern with
        /// their own table names.
        /// </summary>
        public override MappedIntOption Brightness
        {
            get
            {
                if (brightness == null)
                {
                    MappingTable table = tables.FirstOrDefault(t => t.Name == "brightness");
                    brightness = new MappedIntOption(table, null);
                    brightness.Update();
                    options.Add(brightness);
                }
                return brightness;
            }
        }

        public override MappedIntOption Contrast
        {
            get
            {
                if (contrast == null)
                {
                    MappingTable table = tables.FirstOrDefault(t => t.Name == "contrast");
                    contrast = new MappedIntOption(table, null);
                    contrast.Update();
                    options.Add(contrast);
                }
                return contrast;
            }
        }

        public override MappedIntOption Sharpness
        {
            get
            {
                if (sharpness == null)
                {
                    MappingTable table = tables.FirstOrDefault(t => t.Name == "sharpness");
                    sharpness = new MappedIntOption(table, null);
                    sharpness.Update();
                    options.Add(sharpness);
                }
                return sharpness;
            }
        }

        public override MappedIntOption ColorLevel
        {
            get
            {
                if (colorLevel == null)
                {
                    MappingTable table = tables.FirstOrDefault(t => t.Name == "colorlevel");
                    colorLevel = new MappedIntOption(table, null);
                    colorLevel.Update();
                    options.Add(colorLevel);
                }
                return colorLevel;
            }
        }

        public override MappedIntOption Hue
        {
            get
            {
                if (hue == null)
                {
                    MappingTable table = tables.FirstOrDefault(t => t.Name == "hue");
                    hue = new MappedIntOption(table, null);
                    hue.Update();
                    options.Add(hue);
                }
                return hue;
            }
        }

        public override MappedIntOption ExposureCompensation
        {
            get
            {
                if (exposureCompensation == null)
                {
                    MappingTable table = tables.FirstOrDefault(t => t.Name == "expcomp");
                    // The check is case-sensitive: any TV-system string containing lowercase "wdr"
                    // makes the predicate return false.
                    exposureCompensation = new MappedIntOption(table, t => !tVSystemStr.Contains("wdr"));//открываем только если не ВДР
                    exposureCompensation.Update();
                    options.Add(exposureCompensation);
                }
                return exposureCompensation;
            }
        }

        public override void AcceptChanges()
        {
            options.ForEach((op) => op.AcceptChanges());
        }

        /// <summary>
        /// Each key is applied only if present, so parameters absent from the reply keep their
        /// current values. Reading a property also creates its option if it was not yet built.
        /// </summary>
        public override void ParseDeviceResponse(Hashtable response)
        {
            string requestString = string.Empty;

            requestString = "root.imagesource.i0.sensor.brightness";
            if (response.ContainsKey(requestString))
                this.Brightness.RequestValue = response[requestString].ToString();

            requestString = "root.imagesource.i0.sensor.contrast";
            if (response.ContainsKey(requestString))
                this.Contrast.RequestValue = response[requestString].ToString();

            requestString = "root.imagesource.i0.sensor.colorlevel";
            if (response.ContainsKey(requestString))
                this.ColorLevel.RequestValue = response[requestString].ToString();

            requestString = "root.imagesource.i0.sensor.sharpness";
            if (response.ContainsKey(requestString))
                this.Sharpness.RequestValue = response[requestString].ToString();

            requestString = "root.imagesource.i0.sensor.hue";
            if (response.ContainsKey(requestString))
                this.Hue.RequestValue = response[requestString].ToString();

            // expcomp wins when both keys exist. ev is consulted only as a fallback, and finding
            // it switches isEv on.
            requestString = "root.imagesource.i0.sensor.expcomp";
            if (response.ContainsKey(requestString))
                this.ExposureCompensation.RequestValue = response[requestString].ToString();
            else
            {
                requestString = "root.imagesource.i0.sensor.ev";
                if (response.ContainsKey(requestString))
                {
                    isEv = true;
                    this.ExposureCompensation.RequestValue = response[requestString].ToString();
                }
            }
            // Accepts every option created so far, including those just filled from the reply.
            this.AcceptChanges();
        }

        /// <summary>
        /// Appends fragments in a fixed order, each starting with &amp;, so the result is either
        /// empty or begins with &amp;. For example, if only brightness changed and its RequestValue
        /// is 60, the result is &amp;ImageSource.I0.Sensor.Brightness=60.
        /// </summary>
        public override StringBuilder GetRequestString()
        {
            StringBuilder requestString = new StringBuilder();
            if (Brightness.Visible && Brightness.IsValueChanged)
            {
                requestString.Append("&ImageSource.I0.Sensor.Brightness=" + this.Brightness.RequestValue);
            }

            if (Contrast.Visible && Contrast.IsValueChanged)
                requestString.Append("&ImageSource.I0.Sensor.Contrast=" + this.Contrast.RequestValue);

            if (ColorLevel.Visible && ColorLevel.IsValueChanged)
                requestString.Append("&ImageSource.I0.Sensor.ColorLevel=" + this.ColorLevel.RequestValue);

            if (Sharpness.Visible && Sharpness.IsValueChanged)
                requestString.Append("&ImageSource.I0.Sensor.Sharpness=" + this.Sharpness.RequestValue);

            if (Hue.Visible && Hue.IsValueChanged)
                requestString.Append("&ImageSource.I0.Sensor.Hue=" + this.Hue.RequestValue);

            // isEv selects the EV key for cameras that reported ev and the Expcomp key otherwise.
            if (ExposureCompensation.Visible && ExposureCompensation.IsValueChanged)
                requestString.Append(string.Format(isEv ? "&ImageSource.I0.Sensor.EV={0}" : "&ImageSource.I0.Sensor.Expcomp={0}", this.ExposureCompensation.RequestValue));

            return requestString;
        }

        public override object Clone()
        {
            return new BDSeriesImageSettings(this);
        }
    }
}
