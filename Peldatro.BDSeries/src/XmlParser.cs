/*
 * Answers camera capability and settings queries by reading XML catalogs from the xml folder under
 * the application base directory. There is one catalog per firmware suffix, plus modelInfo.xml for
 * facts that depend only on the model. GetRequestParams turns an XmlRequests value into an element
 * path. The firmware overload of GetFromXml resolves that path by scanning fwVersion sections from
 * last to first, trying model-specific entries before general blocks. The typed getters then turn
 * the found node into booleans, strings, enums, option lists, resolution combinations or mapping
 * tables. Loaded documents are kept for the process lifetime and shared through the single
 * instance.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Microsoft.ApplicationBlocks.ExceptionManagement;

#endregion

namespace Peldatro.BDSeries
{
  public class XmlParser
  {
    /// <summary>
    /// The only instance, created during type initialization, so Instance never returns null and
    /// the private constructor keeps others from being made.
    /// </summary>
    private static readonly XmlParser instance = new XmlParser();

    /// <summary>
    /// Parsed firmware catalogs keyed by FirmwareVersion.Suffix, so every firmware with the same
    /// suffix shares one document; static, and guarded by locking the dictionary itself.
    /// </summary>
    private static Dictionary<string, XmlDocument> Cache = new Dictionary<string, XmlDocument>();
    /// <summary>
    /// modelInfo.xml, created on first use by the model-only GetFromXml overload and then reused.
    /// </summary>
    private XmlDocument commonDoc;
    private object commonDocSync = new object();

    public static XmlParser Instance
    {
      get { return instance; }
    }

    private XmlParser()
    {
    }

    /// <summary>
    /// Resolves a path such as {"profiles","bitrate","max"} in the catalog for the firmware's
    /// suffix. For each eligible fwVersion section, it first tries a child whose comma-separated
    /// model attribute lists camModel, then that section's general block; the catalog-level general
    /// block comes last. Returns null for a null firmware, a missing file or no match; target must
    /// hold at least one element.
    /// </summary>
    private XmlNode GetFromXml(FirmwareVersion firmwareVersion, string camModel, params string[] target)
    {
      if (firmwareVersion == null) return null;

      XmlDocument doc;
      // Lookup, load and insertion share one lock, so two threads cannot both add the same suffix,
      // which Dictionary.Add would reject with an exception.
      lock (Cache)
      {
        if (Cache.ContainsKey(firmwareVersion.Suffix))
          doc = Cache[firmwareVersion.Suffix];
        else
        {
          doc = null;

          // The file name comes from the suffix, e.g. suffix X loads xml\X.xml relative to the
          // base directory rather than the working directory.
          string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"xml\" + firmwareVersion.Suffix + ".xml");
          if (File.Exists(path))
          {
            try
            {
              doc = new XmlDocument();
              doc.Load(path);
            }
            catch (XmlException ex)
            {
              ExceptionManager.Publish(new XmlCurruptedException(path, ex));
            }
          }
          else
            ExceptionManager.Publish(new XmlFileNotFoundException(firmwareVersion.ToString(), path));

          // For a missing file doc stays null and nothing is cached, so the next call looks for
          // the file again.
          if (doc == null) return null;
          Cache.Add(firmwareVersion.Suffix, doc);
        }
      }

      string xpath = @"//catalog/fwVersion";
      bool result = false;
      XmlNodeList revisions = doc.DocumentElement.SelectNodes(xpath);
      XmlNode nodeForReturn = null;
      XmlNode parentUpToChild = null;

      // Sections are tried from last to first in document order, and only those comparable with
      // the requested firmware and not newer than it. With sections A<B<C and a firmware between B
      // and C, B is tried before A and C is skipped.
      for (int i = revisions.Count - 1; i >= 0; i--)
      {
        parentUpToChild = revisions.Item(i);
        BDFirmwareVersion fwVersion = new BDFirmwareVersion(parentUpToChild.Attributes["id"].Value);

        if (firmwareVersion.IsComparable(fwVersion) && fwVersion <= firmwareVersion)
        {
          foreach (XmlNode model in parentUpToChild.ChildNodes)
          {
            if (model.Attributes != null && model.Attributes["model"] != null &&
                IsContain(model.Attributes["model"].Value, camModel))
            {
              // target[0] is matched case-insensitively among the model entry's children, then
              // FindInRoot walks the rest of the path; a failed walk resets result, so the next
              // model entry or the general block is tried.
              nodeForReturn = RetriveXmlSubNode(model, target[0]);
              result = nodeForReturn != null;
              if (result && FindInRoot(nodeForReturn, out nodeForReturn, target)) return nodeForReturn;
              result = false;
            }
          }

          // With a multi-part path the general block is entered at the child named like target[0]
          // with a lowercased first letter, matched by exact name; a one-part target is searched
          // inside general itself.
          if (!result && parentUpToChild["general"] != null)
          {
            if (FindInRoot(target.Length > 1
                  ? parentUpToChild["general"][FirstLetterToLower(target[0])]
                  : parentUpToChild["general"], out nodeForReturn, target))
              return nodeForReturn;
          }
        }
      }

      // After the loop nodeForReturn is always null, because FindInRoot clears its out value on
      // failure. So this branch runs whenever at least one fwVersion section exists, and its
      // parent, the catalog, supplies the final general block.
      if (nodeForReturn == null && parentUpToChild != null)
      {
        if (parentUpToChild.ParentNode["general"] != null &&
            FindInRoot(parentUpToChild.ParentNode["general"][FirstLetterToLower(target[0])], out nodeForReturn, target))
          return nodeForReturn;
        return null;
      }

      xpath = string.Format("//catalog/general");
      parentUpToChild = doc.DocumentElement.SelectNodes(xpath)[0];

      // Reached only for catalogs without fwVersion sections; the child is looked up by exact name
      // with target[0] as given, not lowercased.
      if (parentUpToChild[target[0]] != null)
      {
        if (FindInRoot(parentUpToChild[target[0]], out nodeForReturn, target)) return nodeForReturn;
      }
      else if (FindInRoot(parentUpToChild, out nodeForReturn, target))
        return nodeForReturn;

      return null;
    }

    /// <summary>
    /// Reads modelInfo.xml. With needRoot it returns the whole //catalog/&lt;target&gt; element;
    /// otherwise it returns the model child whose id equals model, falling back to the default
    /// child. target gets a lowercase first letter, so "AudioSupported" becomes "audioSupported"; a
    /// null model is compared as an empty string.
    /// </summary>
    private XmlNode GetFromXml(string model, string target, bool needRoot = false)
    {
      target = FirstLetterToLower(target);

      XmlNode node;

      // The document is created once. A missing file is reported through ExceptionManager and
      // leaves it empty, so later lookups return null without trying the file again.
      if (commonDoc == null)
      {
        lock (commonDocSync)
        {
          commonDoc = new XmlDocument();

          string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"xml\modelInfo.xml");
          if (File.Exists(path) && commonDoc.ChildNodes.Count == 0)
          {
            try
            {
              commonDoc.Load(path);
            }
            catch (XmlException ex)
            {
              ExceptionManager.Publish(new XmlCurruptedException(path, ex));
            }
          }
          else
            ExceptionManager.Publish(new XmlFileNotFoundException("modelInfo", path));
        }

        if (commonDoc == null) return null;
      }

      node = null;
      if (needRoot)
        node = commonDoc.SelectSingleNode("//catalog/" + target);
      else
      {
        // Model entries are compared by exact, case-sensitive id, and the first match wins.
        XmlNodeList models = commonDoc.SelectNodes("//catalog/" + target + "/model");
        if (models != null)
        {
          foreach (XmlNode candidate in models)
          {
            if (candidate.Attributes != null && candidate.Attributes["id"] != null &&
                candidate.Attributes["id"].Value == (model ?? string.Empty))
            {
              node = candidate;
              break;
            }
          }
        }

        // The default child answers for any model without its own entry.
        if (node == null)
          node = commonDoc.SelectSingleNode("//catalog/" + target + "/default");
      }

      return node;
    }

    /// <summary>
    /// Tests whether param equals one item of a comma-separated list, exactly and without trimming:
    /// "A1,B2" contains "B2", but "A1, B2" does not, because that item is " B2".
    /// </summary>
    public static bool IsContain(string atr, string param)
    {
      var attributes = atr.Split(',');
      foreach (string s in attributes)
      {
        if (s == param)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Lowercases only the first character using the invariant culture, e.g. "MaxFrameRate" becomes
    /// "maxFrameRate"; input must be non-empty.
    /// </summary>
    public static string FirstLetterToLower(string input)
    {
      return char.ToLowerInvariant(input[0]) + input.Substring(1);
    }

    /// <summary>
    /// Walks down from node along target and reports whether it ends on an element named like the
    /// last path entry, ignoring case. A node already carrying that name is returned at once. With
    /// a multi-part path, node stands for target[0], so the walk starts at index 1; a one-part path
    /// is searched one level below node. Example: node profiles with {"profiles","bitrate","max"}
    /// steps to bitrate, then max.
    /// </summary>
    private bool FindInRoot(XmlNode node, out XmlNode result, string[] target)
    {
      result = null;
      if (node == null) return false;

      int targetLength = target.Count();
      if (string.Equals(node.Name, target[targetLength - 1], StringComparison.CurrentCultureIgnoreCase))
      {
        result = node;
        return true;
      }

      for (int i = target.Length > 1 ? 1 : 0; i < targetLength; i++)
      {
        node = RetriveXmlSubNode(node, target[i]);
        if (node == null) break;
      }

      if (node != null &&
          string.Equals(node.Name, target[targetLength - 1], StringComparison.CurrentCultureIgnoreCase))
      {
        result = node;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the first direct child whose name equals target ignoring case, or null; only one
    /// level is searched.
    /// </summary>
    private XmlNode RetriveXmlSubNode(XmlNode node, string target)
    {
      foreach (XmlNode subnode in node.ChildNodes)
      {
        if (string.Equals(subnode.Name, target, StringComparison.CurrentCultureIgnoreCase))
          return subnode;
      }

      return null;
    }

    /// <summary>
    /// Maps a request to its catalog path, split at '/'. Requests without their own case fall under
    /// features, e.g. a request named X gives {"features","X"}. needRoot changes only the two
    /// exposure requests, stopping at the exposure element so a caller can choose among several
    /// mods or maptable children.
    /// </summary>
    private string[] GetRequestParams(XmlRequests req, bool needRoot = false)
    {
      string param = string.Empty;
      switch (req)
      {
        case XmlRequests.BitrateMax:
          param = "profiles/bitrate/max";
          break;
        case XmlRequests.BitrateMin:
          param = "profiles/bitrate/min";
          break;
        case XmlRequests.BitrateTotalLimit:
          param = "profiles/bitrate/totalLimit";
          break;
        case XmlRequests.FrameIntervalMax:
          param = "profiles/frameInterval/max";
          break;
        case XmlRequests.FrameIntervalMin:
          param = "profiles/frameInterval/min";
          break;
        case XmlRequests.MaxFrameRate:
        case XmlRequests.MaxActiveProfilesCount:
        case XmlRequests.NoFpsInProfileName:
        case XmlRequests.NoFpsInXProfileName:
          // The enum name with a lowercased first letter becomes the element name, e.g.
          // MaxFrameRate gives {"profiles","maxFrameRate"}.
          param = "profiles/" + FirstLetterToLower(req.ToString());
          break;
        case XmlRequests.Rotation:
        case XmlRequests.Ir:
        case XmlRequests.Wdr:
        case XmlRequests.Blc:
        case XmlRequests.Noize3d:
        case XmlRequests.Noize2d:
          param = "options/" + FirstLetterToLower(req.ToString());
          break;
        case XmlRequests.ExposureMods:
          param = needRoot ? "options/exposure" : "options/exposure/mods";
          break;
        case XmlRequests.ExposureTables:
          param = needRoot ? "options/exposure" : "options/exposure/maptable";
          break;
        case XmlRequests.ExposureSpecialFormat:
          param = "options/exposure/specialformat";
          break;
        case XmlRequests.WhiteBalanceMods:
          param = "options/whitebalance/mods";
          break;
        case XmlRequests.WhiteBalanceMaxGain:
          param = "options/whitebalance/maxgain";
          break;
        case XmlRequests.MaxAudioInpuGain:
          param = "options/audio/maxInputGain";
          break;
        case XmlRequests.MaxAudioOutputGain:
          param = "options/audio/maxOutputGain";
          break;
        case XmlRequests.ImageSetTables:
          param = "imageMap";
          break;
        case XmlRequests.ResolutionCoefficient:
        case XmlRequests.ResolutionIntegrating:
        case XmlRequests.RequestTimeOut:
          // These give a one-element path holding the enum name unchanged, looked up directly
          // inside a model entry or general block.
          param = req.ToString();
          break;
        default:
          return new string[] {"features", req.ToString()};
      }

      return param.Split('/');
    }

    /// <summary>
    /// The listed requests are answered from modelInfo.xml by model alone; every other request goes
    /// to the firmware catalog.
    /// </summary>
    private bool IsRequestDependOnFwVersion(XmlRequests request)
    {
      switch (request)
      {
        case XmlRequests.PtzSupport:
        case XmlRequests.ZoomSupport:
        case XmlRequests.FocusSupport:
        case XmlRequests.AudioSupported:
        case XmlRequests.OutAudioSupported:
        case XmlRequests.AudioBitrates:
        case XmlRequests.SensorAlarm:
        case XmlRequests.NeedFilterRotationMods:
        case XmlRequests.EptzSupport:
          return false;

        default:
          return true;
      }
    }

    /// <summary>
    /// Attribute names read from an option node into outParams, in order; only WhiteBalanceMods
    /// also reports maxGain.
    /// </summary>
    private string[] GetAtributeName(XmlRequests req)
    {
      if (req == XmlRequests.WhiteBalanceMods)
        return new string[] {"default", "maxGain"};

      return new[] {"default"};
    }

    /// <summary>
    /// Reads a boolean from the source the request uses, and a missing node gives false.
    /// Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException for other
    /// text.
    /// </summary>
    internal bool GetBoolean(FirmwareVersion firmwareVersion, string camModel, XmlRequests request)
    {
      XmlNode node = null;
      if (IsRequestDependOnFwVersion(request))
      {
        node = GetFromXml(firmwareVersion, camModel, GetRequestParams(request));
      }
      else
        node = GetFromXml(camModel, request.ToString());

      return node != null && Convert.ToBoolean(node.InnerText);
    }

    /// <summary>
    /// Model-only lookup in modelInfo.xml under the element named request; false when neither the
    /// model's entry nor a default exists.
    /// </summary>
    internal bool GetBoolean(string camModel, string request)
    {
      XmlNode node = GetFromXml(camModel, request, false);
      if (node == null)
        return false;

      return Convert.ToBoolean(node.InnerText);
    }

    /// <summary>
    /// Passes no firmware, so firmware-dependent requests always yield false here; only
    /// modelInfo.xml requests can return true.
    /// </summary>
    public bool GetBoolean(string camModel, XmlRequests request)
    {
      return GetBoolean(null, camModel, request);
    }

    /// <summary>
    /// Unlike the first overload, a null firmware sends even firmware-dependent requests to
    /// modelInfo.xml. When the value is true, every attribute of the node goes into conditions as
    /// name to text; on false, conditions is empty rather than null.
    /// </summary>
    internal bool GetBoolean(FirmwareVersion firmwareVersion, string camModel, XmlRequests request,
      out Dictionary<string, string> conditions)
    {
      XmlNode node = null;
      conditions = new Dictionary<string, string>();
      if (firmwareVersion != null && IsRequestDependOnFwVersion(request))
        node = GetFromXml(firmwareVersion, camModel, GetRequestParams(request));
      else
        node = GetFromXml(camModel, request.ToString());

      bool result = false;
      if (node != null)
        result = Convert.ToBoolean(node.InnerText);

      if (result && node.Attributes != null && node.Attributes.Count > 0)
      {
        foreach (XmlAttribute atr in node.Attributes)
        {
          conditions.Add(atr.Name, atr.InnerText);
        }
      }

      return result;
    }

    /// <summary>
    /// Reads features/&lt;enum type name&gt; from the firmware catalog and parses it into T
    /// ignoring case; without a node, defaultValue comes back unchanged. The enum requirement is
    /// checked at run time, because the constraint admits any IConvertible struct.
    /// </summary>
    internal T GetEnumCamInfo<T>(FirmwareVersion firmwareVersion, string camModel, T defaultValue)
      where T : struct, IConvertible
    {
      if (!(defaultValue is Enum))
        throw new ArgumentException(ErrorMessages.GetCamInfoArgumentException);

      Type type = defaultValue.GetType();
      XmlNode node = GetFromXml(firmwareVersion, camModel, "features", type.Name);
      if (node != null)
        Enum.TryParse(node.InnerText, true, out defaultValue);
      return defaultValue;
    }

    /// <summary>
    /// Returns the text at the request's path, or an empty string when nothing is found. A node
    /// with several children is treated as a set of alternatives chosen by parameter; a node with
    /// at most one child, such as plain text, returns its InnerText.
    /// </summary>
    internal string GetCamInfo(FirmwareVersion firmwareVersion, string camModel, XmlRequests request,
      string parameter = "")
    {
      XmlNode node = GetFromXml(firmwareVersion, camModel, GetRequestParams(request));
      if (node == null)
        return string.Empty;

      if (node.ChildNodes != null && node.ChildNodes.Count > 1)
      {
        return GetStrFromSubnodeByAtr(node, parameter);
      }

      return node.InnerText;
    }

    /// <summary>
    /// Returns the text of the first child that fits parameter, a '/'-separated chain with one part
    /// per nesting level. For example, "ntsc/h264" first picks a child whose tv attribute contains
    /// "ntsc", then inside it a child whose codec attribute is contained in "h264".
    /// </summary>
    private string GetStrFromSubnodeByAtr(XmlNode node, string parameter)
    {
      foreach (XmlNode subnode in node.ChildNodes)
      {
        if (subnode.ChildNodes.Count > 1)
        {
          string[] param = parameter.Split('/');
          if (subnode.Attributes == null || subnode.Attributes.Count <= 0)
            continue;

          if (param != null && param.Length > 1)
          {
            if (!CheckAtributeCondition(subnode.Attributes, param[0]))
              continue;

            // The first part is used up at this level and the rest is passed down, so each level
            // sees only the parts meant for the levels below it.
            return GetStrFromSubnodeByAtr(subnode, string.Join("/", param, 1, param.Length - 1));
          }

          if (param == null || param.Length != 1 || !CheckAtributeCondition(subnode.Attributes, param[0]))
            continue;

          // A last-part match descends with an empty parameter into the matched child's own
          // alternatives.
          if (subnode.ChildNodes.Count > 1)
            return GetStrFromSubnodeByAtr(subnode, "");

          return subnode.InnerText;
        }
        else if (subnode.Attributes != null && subnode.Attributes.Count > 0)
        {
          if (!CheckAtributeCondition(subnode.Attributes, parameter))
            continue;

          return subnode.InnerText;
        }

        // A child without attributes and without nested alternatives is returned at once, matching
        // every parameter, so conditional children after it are never reached.
        return subnode.InnerText;
      }

      return string.Empty;
    }

    /// <summary>
    /// True if any attribute in the collection accepts parameter, with the rule chosen by attribute
    /// name; a null parameter or collection gives false. Attribute names not listed below require
    /// exact equality.
    /// </summary>
    private bool CheckAtributeCondition(XmlAttributeCollection atrCollection, string parameter)
    {
      if (atrCollection == null || parameter == null)
        return false;

      bool res = false;
      foreach (XmlAttribute atr in atrCollection)
      {
        switch (atr.Name)
        {
          // The attribute text contains parameter, so tv="ntsc,pal" accepts "pal".
          case "tv":
            res |= atr.InnerText.Contains(parameter);
            break;

          // The reverse direction: parameter contains one of the comma-separated entries, so
          // entries "a,b" accept "xb".
          case "tvShort":
            bool result = false;
            string[] ss = atr.InnerText.Split(',');
            for (int i = 0; i < ss.Length; i++)
            {
              string s = ss[i];
              result = parameter.Contains(s);
              if (result)
                break;
            }

            res |= result;
            break;

          // parameter contains the attribute text, so codec="264" accepts "h264"; an empty
          // parameter never matches.
          case "codec":
            res |= string.IsNullOrEmpty(parameter) ? false : parameter.Contains(atr.InnerText);
            break;

          // Compares the integer value with the first all-digit segment of parameter split at '/'.
          // With equals="25" and "pal/25", "pal" is passed over and 25 is compared with 25; later
          // numeric segments are ignored.
          case "equals":
            bool val = false;
            int value = Convert.ToInt32(atr.InnerText);
            if (!string.IsNullOrEmpty(parameter))
            {
              var ss1 = parameter.Split('/');

              for (int i = 0; i < ss1.Length; i++)
              {
                string s = ss1[i];
                if (s.All(ch => ch >= '0' && ch <= '9'))
                {
                  val = Convert.ToInt32(s) == value;
                  break;
                }
              }
            }

            res |= val;
            break;

          default:
            res |= atr.InnerText == parameter;
            break;
        }
      }

      return res;
    }

    /// <summary>
    /// Reads the resolutionCombinations block for a profile count and returns its items as
    /// name-and-description pairs in document order. With several children, the one whose first
    /// attribute equals profilesCount as text is used; with one child, that child is used and logic
    /// starts empty. In declarative mode item attributes map stream slots to resolution-and-rate
    /// values; otherwise they feed logic.
    /// </summary>
    internal
      List<KeyValuePair<string, MultyStreamDescriptionItem>>
      GetResolutionCombinations(FirmwareVersion firmwareVersion, string camModel, int profilesCount,
        bool resolutionsDeclarative, TVSystem tvSystem, out Dictionary<int, List<string>> logic)
    {
      logic = null;
      XmlNode nodes = GetFromXml(firmwareVersion, camModel, "resolutionCombinations");
      if (nodes == null)
        return null;

      // A block with no children returns null below, since ChildNodes[0] is then null.
      if (nodes.ChildNodes.Count > 1)
      {
        string count = profilesCount.ToString();
        foreach (XmlNode node in nodes.ChildNodes)
        {
          if (node.Attributes != null && count == node.Attributes[0].InnerText)
          {
            nodes = node;
            break;
          }
        }
      }
      else if (nodes.ChildNodes[0] != null)
      {
        nodes = nodes.ChildNodes[0];
        logic = new Dictionary<int, List<string>>();
      }
      else
        return null;

      var combination = new List<KeyValuePair<string, MultyStreamDescriptionItem>>();
      foreach (XmlNode node in nodes.ChildNodes)
      {
        MultyStreamDescriptionItem item = null;
        if (node.Attributes != null && node.Attributes.Count > 0)
        {
          if (resolutionsDeclarative)
          {
            Dictionary<int, BDSeriesVideoResolutionFps> fps =
              new Dictionary<int, BDSeriesVideoResolutionFps>(node.Attributes.Count);
            foreach (XmlAttribute nodeAttr in node.Attributes)
            {
              // Attribute names carry a one-based slot number after their first character, stored
              // zero-based, so an attribute named x2 fills key 1.
              fps.Add(Convert.ToInt32(nodeAttr.Name.Substring(1)) - 1,
                BDSeriesVideoResolutionFps.GetResolutionFpsByName(nodeAttr.Value, tvSystem));
            }

            item = new MultyStreamDescriptionItem(node.InnerText, tvSystem, fps);
          }
          else
          {
            // Here the number after the item name's first character is used as is, so an item
            // named x3 appends its first attribute's text to logic[3].
            int jpegInd = Convert.ToInt32(node.Name.Substring(1));
            if (logic == null)
              logic = new Dictionary<int, List<string>>();

            if (!logic.ContainsKey(jpegInd))
              logic.Add(jpegInd, new List<string>());

            logic[jpegInd].Add(node.Attributes[0].InnerText);
          }
        }

        // Items without attributes, and all non-declarative items, are built from their text
        // alone.
        if (item == null)
          item = new MultyStreamDescriptionItem(node.InnerText, tvSystem);

        // Several items can share one element name, so a list of pairs is returned instead of a
        // dictionary.
        combination.Add(new KeyValuePair<string, MultyStreamDescriptionItem>(node.Name, item));
      }

      return combination;
    }

    /// <summary>
    /// Uses the same block selection as the overload above. Each child with a numeric index
    /// attribute becomes a ProfileDescription key carrying the optional anotherIsMjpeg flag, a
    /// codec, a fisheye mode and the resolutions named in its condition attribute. The child's text
    /// becomes the description; children whose index does not parse are skipped.
    /// </summary>
    internal Dictionary<ProfileDescription, MultyStreamDescriptionItem> GetResolutionCombinations
      (FirmwareVersion firmwareVersion, string model, int profilesCount, TVSystem tvSystem)
    {
      XmlNode nodes = GetFromXml(firmwareVersion, model, "resolutionCombinations");
      if (nodes == null)
        return null;

      if (nodes.ChildNodes.Count > 1)
      {
        string count = profilesCount.ToString();
        foreach (XmlNode node in nodes.ChildNodes)
        {
          if (node.Attributes != null && count == node.Attributes[0].InnerText)
          {
            nodes = node;
            break;
          }
        }
      }
      else if (nodes.ChildNodes[0] != null)
      {
        nodes = nodes.ChildNodes[0];
      }
      else
        return null;

      Dictionary<ProfileDescription, MultyStreamDescriptionItem> combinations =
        new Dictionary<ProfileDescription, MultyStreamDescriptionItem>();
      int index = -1;
      foreach (XmlNode node in nodes.ChildNodes)
      {
        if (node.Attributes != null && int.TryParse(node.Attributes["index"].InnerText, out index))
        {
          bool buf;
          ProfileDescription profile = node.Attributes["anotherIsMjpeg"] != null &&
                                       bool.TryParse(node.Attributes["anotherIsMjpeg"].InnerText, out buf)
            ? new ProfileDescription(index, buf)
            : new ProfileDescription(index, null);

          foreach (XmlAttribute atr in node.Attributes)
          {
            switch (atr.Name)
            {
              case "codec":
                // Enum.Parse here is case-sensitive and throws for a name StreamFormat does not
                // define.
                profile.Codec = (StreamFormat) Enum.Parse(typeof(StreamFormat), atr.InnerText);
                break;

              case "condition":
                // condition holds comma-separated resolution names, each resolved for tvSystem and
                // added to the profile.
                var ss = atr.InnerText.Split(',');
                for (int i = 0; i < ss.Length; i++)
                {
                  string s = ss[i];
                  profile.Resolutions.Add(BDSeriesVideoResolutionFps.GetResolutionFpsByName(s, tvSystem));
                }

                break;

              case "fisheyeCorrection":
                profile.FishEyeCorrection = (FisheyeCorrection) Enum.Parse(typeof(FisheyeCorrection), atr.InnerText);
                break;

              default:
                break;
            }
          }

          // Dictionary.Add throws if an equal ProfileDescription is already present.
          combinations.Add(profile, new MultyStreamDescriptionItem(node.InnerText, tvSystem));
        }
      }

      return combinations;
    }

    /// <summary>
    /// Turns the text of every child of the request's node into an option whose label is looked up
    /// in OptionsLocalize by that text. defaultValue is the node's default attribute or empty; an
    /// empty list means the node was missing or had no children.
    /// </summary>
    internal
      List<OptionRangeItem<string>>
      RetriveOptionFromXml(FirmwareVersion firmwareVersion, string model, XmlRequests request, out string defaultValue)
    {
      List<OptionRangeItem<string>> res = new List<OptionRangeItem<string>>();
      XmlNode requestAnswer = GetFromXml(firmwareVersion, model, GetRequestParams(request));
      string[] attributes = GetAtributeName(request);
      defaultValue = string.Empty;
      if (requestAnswer != null)
      {
        if (requestAnswer.Attributes != null && requestAnswer.Attributes.Count > 0 &&
            requestAnswer.Attributes[attributes[0]] != null)
          defaultValue = requestAnswer.Attributes[attributes[0]].InnerText;

        foreach (XmlNode node in requestAnswer.ChildNodes)
        {
          res.Add(new OptionRangeItem<string>(node.InnerText,
            (x) => { return OptionsLocalize.ResourceManager.GetString(x.Option); }));
        }
      }

      return res;
    }

    /// <summary>
    /// With param set, it fetches the root path, then SelectFromCollection narrows it to the child
    /// named like the normal path's last element, e.g. the mods child fitting param for
    /// ExposureMods. outParams parallels GetAtributeName, and entries stay null when an attribute
    /// is absent.
    /// </summary>
    internal ObservableCollection<OptionRangeItem<string>> RetriveOptionFromXml(FirmwareVersion firmwareVersion,
      string model, XmlRequests request, string param, out string[] outParams)
    {
      var res = new ObservableCollection<OptionRangeItem<string>>();
      XmlNode resultNode = GetFromXml(firmwareVersion, model, GetRequestParams(request, param != null));
      string[] attributes = GetAtributeName(request);
      outParams = new string[attributes.Length];
      if (resultNode != null)
      {
        if (param != null)
          resultNode = SelectFromCollection(resultNode,
            GetRequestParams(request)[GetRequestParams(request).Length - 1], param);

        if (resultNode == null)
          return res;

        if (resultNode.Attributes != null && resultNode.Attributes.Count > 0)
        {
          for (int i = 0; i < attributes.Length; i++)
          {
            if (resultNode.Attributes[attributes[i]] != null)
            {
              outParams[i] = resultNode.Attributes[attributes[i]].InnerText;
            }
          }
        }

        foreach (XmlNode node in resultNode.ChildNodes)
        {
          res.Add(new OptionRangeItem<string>(node.InnerText,
            (x) => { return OptionsLocalize.ResourceManager.GetString(x.Option); }));
        }
      }

      return res;
    }

    /// <summary>
    /// Builds options from modelInfo.xml's //catalog/&lt;request&gt; element. A non-null param
    /// narrows to the first child whose attributes accept it, else the root is kept. Each element
    /// child yields its text and first attribute value; text nodes are skipped because their
    /// Attributes is null.
    /// </summary>
    internal
      List<OptionRangeItem<string>>
      RetriveOptionFromModelInfo(string model, XmlRequests request, string param)
    {
      var res = new List<OptionRangeItem<string>>();
      XmlNode resultNode = GetFromXml(model, request.ToString(), true);
      if (resultNode != null)
      {
        if (param != null)
        {
          foreach (XmlNode node in resultNode.ChildNodes)
          {
            if (node.Attributes != null && CheckAtributeCondition(node.Attributes, param))
            {
              resultNode = node;
              break;
            }
          }
        }

        if (resultNode.ChildNodes.Count > 0)
        {
          foreach (XmlNode node in resultNode.ChildNodes)
          {
            if (node.Attributes != null)
              res.Add(new OptionRangeItem<string>(node.InnerText, node.Attributes[0].Value));
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Same as RetriveOptionFromModelInfo, but the node comes from the firmware catalog at the
    /// request's path.
    /// </summary>
    internal
      List<OptionRangeItem<string>>
      RetriveOptionFromFirmwareInfo(FirmwareVersion firmwareVersion, string camModel, XmlRequests request, string param)
    {
      var res = new List<OptionRangeItem<string>>();
      XmlNode resultNode = GetFromXml(firmwareVersion, camModel, GetRequestParams(request));
      if (resultNode != null)
      {
        if (param != null)
        {
          foreach (XmlNode node in resultNode.ChildNodes)
          {
            if (node.Attributes != null && CheckAtributeCondition(node.Attributes, param))
            {
              resultNode = node;
              break;
            }
          }
        }

        if (resultNode.ChildNodes.Count > 0)
        {
          foreach (XmlNode node in resultNode.ChildNodes)
          {
            if (node.Attributes != null)
              res.Add(new OptionRangeItem<string>(node.InnerText, node.Attributes[0].Value));
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Returns the first child named name whose first attribute value accepts param, or null.
    /// "autoiris" needs param to contain it but not "wdr"; "wdr" needs param to contain it;
    /// "ntsc/pal" needs either half; any other value is taken unconditionally. So "pal_wdr" skips
    /// an autoiris child and takes the first wdr or ntsc/pal child.
    /// </summary>
    private XmlNode SelectFromCollection(XmlNode root, string name, string param)
    {
      bool found = false;
      XmlNode selectedNode = null;
      foreach (XmlNode node in root.ChildNodes)
      {
        if (node.Name == name && node.Attributes != null && node.Attributes[0] != null)
        {
          switch (node.Attributes[0].Value)
          {
            case "autoiris":
              if (!param.Contains("wdr") && param.Contains(node.Attributes[0].Value))
              {
                selectedNode = node;
                found = true;
              }

              break;

            case "wdr":
              if (param.Contains(node.Attributes[0].Value))
              {
                selectedNode = node;
                found = true;
              }

              break;

            case "ntsc/pal":
              string[] tvSystems = node.Attributes[0].Value.Split('/');
              if (param.Contains(tvSystems[0]) || param.Contains(tvSystems[1]))
              {
                selectedNode = node;
                found = true;
              }

              break;

            default:
              selectedNode = node;
              found = true;
              break;
          }
        }

        if (found)
          break;
      }

      return selectedNode;
    }

    /// <summary>
    /// Returns the raw node only for the two default-settings requests, whose one-element path is
    /// the enum name; other requests give null.
    /// </summary>
    internal XmlNode GetXmlNode(FirmwareVersion firmwareVersion, string camModel, XmlRequests request)
    {
      if (request == XmlRequests.AudioDefaultSettings || request == XmlRequests.ProfileDefaultSettings)
        return GetFromXml(firmwareVersion, camModel, request.ToString());

      return null;
    }

    /// <summary>
    /// Builds one table per child of the request's node, each grandchild's text split at commas
    /// into a row. For ExposureTables only children with a mods attribute count, and an id extends
    /// the name, so child t with id 2 becomes t_2. Returns null when the node is missing.
    /// </summary>
    internal List<MappingTable> GetMappingTabels(FirmwareVersion firmwareVersion, string camModel, XmlRequests req)
    {
      XmlNode node = GetFromXml(firmwareVersion, camModel, GetRequestParams(req));
      if (node == null)
        return null;

      List<MappingTable> res = new List<MappingTable>();
      MappingTable table;
      if (req == XmlRequests.ExposureTables)
      {
        foreach (XmlNode child in node.ChildNodes)
        {
          if (child.Attributes != null && child.Attributes["mods"] != null)
          {
            if (child.Attributes["default"] != null)
              table = new MappingTable(child.Attributes["mods"].InnerText, child.Attributes["default"].InnerText)
              {
                Name = child.Name
              };
            else
              table = new MappingTable(child.Attributes["mods"].InnerText) {Name = child.Name};

            table.Name += child.Attributes["id"] != null ? "_" + child.Attributes["id"].InnerText : "";

            foreach (XmlNode item in child.ChildNodes)
              table.Add(item.InnerText.Split(','));
            res.Add(table);
          }
        }
      }
      else
      {
        foreach (XmlNode child in node.ChildNodes)
        {
          if (child.Attributes != null)
          {
            // The null-conditional leaves the default null when the child has attributes but no
            // default.
            table = new MappingTable(null, child.Attributes["default"]?.InnerText) {Name = child.Name};
          }
          else
            table = new MappingTable {Name = child.Name};

          foreach (XmlNode item in child.ChildNodes)
            table.Add(item.InnerText.Split(','));
          res.Add(table);
        }
      }

      return res;
    }

    /// <summary>
    /// Exposure variant that first picks the maptable child fitting TVstr through
    /// SelectFromCollection; it returns an empty list, not null, when nothing is found.
    /// </summary>
    internal
      List<MappingTable>
      GetMappingTabels(FirmwareVersion firmwareVersion, string camModel, XmlRequests req, string TVstr)
    {
      XmlNode node = GetFromXml(firmwareVersion, camModel, GetRequestParams(req, true));
      var res = new List<MappingTable>();

      if (node != null)
        node = SelectFromCollection(node, "maptable", TVstr);

      if (node == null)
        return res;

      MappingTable table;
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Attributes != null && child.Attributes["mods"] != null)
        {
          if (child.Attributes["default"] != null)
            table = new MappingTable(child.Attributes["mods"].InnerText, child.Attributes["default"].InnerText)
            {
              Name = child.Name
            };
          else
            table = new MappingTable(child.Attributes["mods"].InnerText) {Name = child.Name};

          table.Name += child.Attributes["id"] != null ? "_" + child.Attributes["id"].InnerText : "";

          foreach (XmlNode item in child.ChildNodes)
            table.Add(item.InnerText.Split(','));
          res.Add(table);
        }
      }

      return res;
    }
  }
}
