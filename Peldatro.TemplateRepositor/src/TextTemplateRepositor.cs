/*
 * Stores camera settings templates as zip archives that hold one text entry: five header lines
 * (model, firmware, Guid, protection flag, password hash), then one "name value" line per
 * parameter. The public Filename field names the archive and must be set before any save or load
 * call. Loading extracts the archive to a new temp folder and reads the header. It then opens the
 * model's XML definition under the modelSettings folder, indexes its Parameters elements by Name,
 * and overwrites each matched Value. It returns either those nodes or their convertNode
 * conversions. SaveParamsAsTemplate builds that same Parameters layout as an XmlDocument, so
 * convertNode can read what it writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Xml;
using System.Windows.Forms;
using System.IO.Compression;
using Peldatro.Camera;
using System.Threading;

namespace Peldatro.TemplateRepositor
{
    /// <summary>
    /// Keeps no state except Filename, so every call on one instance works on the same archive
    /// path.
    /// </summary>
    public class TextTemplateRepositor : ITemplateRepositoryProvider
    {
        public const string password = "<password>";
        /// <summary>
        /// Subfolder of the application's startup folder with one definition file per model and
        /// firmware, named model_firmware.xml as assembled in GetSettingsFilePath.
        /// </summary>
        public const string settingsFilesFolder = "modelSettings";
        /// <summary>
        /// Archive path shared by all save and load methods: saving deletes and recreates the file
        /// here, and loading extracts from it. While it is empty, the zip calls throw.
        /// </summary>
        public string Filename = "";

        /// <summary>
        /// Resolves the definition file for a model and firmware and rejects any result outside the
        /// settings folder. For model "..\x" and firmware "1", the joined path normalises to
        /// x_1.xml beside modelSettings, fails the prefix test and throws
        /// SettingsFilesMissingException.
        /// </summary>
        private static string GetSettingsFilePath(string model, string firmware)
        {
            string folder = Path.GetFullPath(Application.StartupPath + "\\" + settingsFilesFolder + "\\");
            // Guarantees a trailing separator, so the prefix test cannot accept a sibling folder
            // whose name merely begins with modelSettings.
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                folder += Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(folder + model + "_" + firmware + ".xml");
            // Both sides are fully normalised, so any ".." segments in model or firmware are
            // already resolved when this test runs. The comparison ignores case, as Windows paths
            // do.
            if (!file.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                throw new SettingsFilesMissingException(model, firmware);
            return file;
        }

        /// <summary>
        /// Writes the header and then one line per node from the text of its Name and Value
        /// children; a node lacking either child throws NullReferenceException, which this method
        /// does not catch. Values may contain spaces, because LoadFromRepository rejoins everything
        /// after the first space.
        /// </summary>
        public void SaveToRepository(List<XmlNode> parameters, string model, string firmware, Guid id, bool isProtected, string pwdHash)
        {
            string tempFile = Path.GetTempFileName();

            StreamWriter streamWriter = new StreamWriter(tempFile);

            // The order must match the five ReadLine calls in both load methods. isProtected is
            // written as True or False, which Convert.ToBoolean reads back in any case.
            streamWriter.WriteLine(model);
            streamWriter.WriteLine(firmware);
            streamWriter.WriteLine(id.ToString());
            streamWriter.WriteLine(isProtected.ToString());
            // A null hash writes an empty line, so the header still has five lines.
            streamWriter.WriteLine(pwdHash);

            foreach (XmlNode parameter in parameters)
            {
                streamWriter.WriteLine(parameter.SelectSingleNode(Constants.SAVE_ELEMENT_NAME).InnerText
                      + " " + parameter.SelectSingleNode("Value").InnerText);
            }
            // The writer must be closed before zipping, so that its buffer reaches the disk and
            // the temp file is no longer held open.
            streamWriter.Close();
            streamWriter.Dispose();

            // ZipFile.Open in Create mode will not open a file that already exists, so any earlier
            // archive is removed first.
            if(File.Exists(Filename))
                File.Delete(Filename);

            // The entry keeps the temp file's random name; the loaders ignore entry names and read
            // the first extracted file.
            using (ZipArchive archive = ZipFile.Open(Filename, ZipArchiveMode.Create))
                archive.CreateEntryFromFile(tempFile, Path.GetFileName(tempFile));

            // Runs after the archive has been disposed, by which point CreateEntryFromFile has
            // copied the contents.
            File.Delete(tempFile);
        }

        /// <summary>
        /// Fills parameters with definition nodes whose Value text is replaced by the stored
        /// values, and sets model, firmware, isProtected and pwdHash from the header. Any exception
        /// is published through ExceptionManager and swallowed, so the caller gets whatever had
        /// been set before the failure.
        /// </summary>
        public void LoadFromRepository(List<XmlNode> parameters, ref string model, ref string firmware, Guid id, ref bool isProtected, ref string pwdHash)
        {
            try
            {
                // A random folder name under the temp path gives each load its own new folder;
                // ExtractToDirectory creates it.
                string extractPath = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
                DirectoryInfo directoryInfo = new DirectoryInfo(extractPath);

                System.IO.Compression.ZipFile.ExtractToDirectory(Filename, extractPath);

                // Archives written by the save methods hold one entry, so the first file in the
                // new folder is that entry.
                StreamReader reader = new StreamReader(directoryInfo.GetFiles()[0].FullName);
                
                model = reader.ReadLine();
                firmware = reader.ReadLine();
                // id is passed by value, so the parsed Guid stays local. A malformed third line
                // still throws FormatException and ends the load.
                id = new Guid(reader.ReadLine());
                // Accepts True or False in any case; any other text throws FormatException.
                isProtected = Convert.ToBoolean(reader.ReadLine());                
                pwdHash = reader.ReadLine();

                XmlDocument document = new XmlDocument();

                try
                {
                    // Any failure to open or parse the definition surfaces as
                    // SettingsFilesMissingException, with the original as the inner exception.
                    // This includes a path rejected by GetSettingsFilePath.
                    document.Load(GetSettingsFilePath(model, firmware));
                }
                catch (Exception ex)
                {
                    throw new SettingsFilesMissingException(model, firmware, ex);
                }

                // Matches Parameters elements at any depth, which covers the
                // ParameterDefinitions/Parameters layout built by SaveParamsAsTemplate.
                XmlNodeList nodeList = document.SelectNodes("//Parameters");
                
                // Keys are Name texts compared case-sensitively, and elements without a Name child
                // are skipped. A repeated Name makes Add throw, which is reported as
                // TemplateFieldException for that name.
                Dictionary<string, XmlNode> nameOfParameter = new Dictionary<string, XmlNode>();

                foreach (XmlNode parameter in nodeList)
                {
                    try
                    {
                        if (parameter.SelectSingleNode(Constants.SAVE_ELEMENT_NAME) != null)
                            nameOfParameter.Add(parameter.SelectSingleNode(Constants.SAVE_ELEMENT_NAME).InnerText, parameter);
                    }
                    catch (Exception ex)
                    {
                        throw new TemplateFieldException(
                            parameter.SelectSingleNode(Constants.SAVE_ELEMENT_NAME).InnerText, ex);
                    }
                } 
                               
                String line;
                string value = "";
                string name = Constants.SAVE_ELEMENT_NAME;

                // Reads every line left after the header; each is expected to be a name, one
                // space, then the value.
                while ((line = reader.ReadLine()) != null)
                {
                    // Rejoining the pieces with single spaces reproduces the text after the first
                    // space exactly, because Split keeps empty pieces: "T  a b" gives
                    // ["T","","a","b"] and value " a b". A line with no space leaves value empty,
                    // Remove then throws, and the load ends.
                    string[] words = line.Split(' ');
                    name = words[0];
                    value = "";

                    if (words.Length == 2)
                    { 
                        value = line.Split(' ')[1];
                    }
                    else
                    {
                            for (int i = 1; i < words.Length; i++)
                                value += words[i] + ' ';
                            value = value.Remove(value.Length - 1);
                    }

                    // Names that are not in the definition are dropped without notice.
                    if (nameOfParameter.ContainsKey(name))
                    {
                        XmlNode node = nameOfParameter[name];
                        // Writes the value into the definition node itself and adds that same
                        // node. If a name occurs twice, the list holds the node twice and both
                        // entries show the last value.
                        node.SelectSingleNode("Value").InnerText = value;
                            parameters.Add(node);
                    }
                }                
            }
            catch (Exception ex)
            {
                // Publishing takes the place of rethrowing, so a failed load returns normally with
                // its arguments partly filled.
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Turns one Parameters element into a SettingsItemDescription, choosing the fields to fill
        /// by the Value element's type attribute. A missing Name child throws
        /// NullReferenceException directly. Every later failure, including an unknown type, is
        /// wrapped in ParameterContentException with the parameter name.
        /// </summary>
        public static SettingsItemDescription convertNode(XmlNode xNode)
        {
            SettingsItemDescription parameter = new SettingsItemDescription();

            parameter.name = xNode.SelectSingleNode(Constants.SAVE_ELEMENT_NAME).InnerText;

            try
            {
                string culture = "";
                // Only an exact ru-RU thread culture selects the Russian texts; any other culture
                // reads the en-US child and attributes.
                if (Thread.CurrentThread.CurrentCulture.ToString() == "ru-RU")
                { culture = "ru-RU"; }
                else
                { culture = "en-US"; }

                // The dotted Path becomes segments, and the last segment is the parameter's own
                // name.
                parameter.path = xNode.SelectSingleNode("Path").InnerText.Split('.');

                // Finds the first segment, neither first nor last, that repeats the one before it.
                // It appends the following segment to it and drops the array's last slot:
                // ["A","B","B","c"] becomes ["A","B","B.c"].
                for (int i = 0; i < parameter.path.Length; i++)
                    if (i > 0 && parameter.path.Length -1 > i && parameter.path[i] == parameter.path[i - 1])
                    {
                        parameter.path[i] += "." + parameter.path[i + 1];
                        var shortenedPath = new string[parameter.path.Length - 1];
                        Array.Copy(parameter.path, shortenedPath, shortenedPath.Length);
                        parameter.path = shortenedPath;
                        break;
                    }

                string group = "";
                // group is every segment but the last, each followed by a dot:
                // ["Video","Main","Rate"] gives "Video.Main.", and a single segment gives an empty
                // group. SaveParamsAsTemplate writes Path as group plus name, which restores the
                // dotted form.
                for (int i = 0; i <= parameter.path.Length - 2; i++)
                    group += parameter.path[i] + ".";

                parameter.group = group;

                // pathnames come from the child named after the culture, also split on dots. A
                // missing child throws, and the catch below wraps it.
                parameter.pathnames = xNode.SelectSingleNode(culture).InnerText.Split('.');

                XmlAttributeCollection attrib = xNode.SelectSingleNode("Value").Attributes;

                // A missing type attribute throws here and is reported as
                // ParameterContentException.
                string type = attrib["type"].Value;

                switch (type)
                {
                    case Constants.SAVE_ELEMENT_TYPE_ENUM:
                        {
                            parameter.type = SettingsItemTypes.Enumeration;
                            // values and valuenames are comma lists read from the same attributes
                            // that SaveParamsAsTemplate writes.
                            parameter.values = attrib["values"].Value.Split(',');
                            parameter.valuenames = attrib[culture].Value.Split(',');

                            int value = 0;
                            // Text that is not an integer parses as 0. A negative index, or one
                            // above the number of values, is also reset to 0: a stored 5 with
                            // three values selects index 0.
                            int.TryParse(xNode.SelectSingleNode("Value").InnerText, out value);
                            if (parameter.values.Length < value || value < 0) //Перестраховка от плохого конфига
                                value = 0;
                            parameter.selvalIndex = value;

                            if (parameter.selvalIndex == -1)
                                parameter.selvalIndex = 0;
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_INT:
                        {
                            parameter.type = SettingsItemTypes.Integer;
                            // Min and max come from attributes, and the current value is kept in
                            // defval without being checked against them. Non-numeric text throws
                            // FormatException, which the outer catch wraps.
                            parameter.minval = Convert.ToInt32(attrib["min"].Value);
                            parameter.maxval = Convert.ToInt32(attrib["max"].Value);
                            parameter.defval = Convert.ToInt32(xNode.SelectSingleNode("Value").InnerText);
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_STRING:
                        {
                            parameter.type = SettingsItemTypes.Str;
                            // The stored text is not checked against maxlen here.
                            parameter.maxlen = Convert.ToInt32(attrib["maxlen"].Value);
                            parameter.defstrval = xNode.SelectSingleNode("Value").InnerText;
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_CHECK:
                        {
                            parameter.type = SettingsItemTypes.Checkbox;
                            // Convert.ToBoolean accepts true or false in any case, so it reads
                            // both the lowercase template form and the True/False written by
                            // SaveParamsToRepository.
                            parameter.Check = Convert.ToBoolean(xNode.SelectSingleNode("Value").InnerText);
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_MULCHECK:
                        {
                            parameter.type = SettingsItemTypes.MulCheck;

                            // Splitting empty text yields one empty piece. Counting only non-empty
                            // pieces then gives a zero-length array, and it also drops the empty
                            // piece left by a trailing '|', so "True|False|" gives two flags.
                            string[] items = xNode.SelectSingleNode("Value").InnerText.Split(Constants.MULTISTRING_DELIMITER);

                            int count = 0;
                            foreach (var item in items)
                                if (item != "")
                                    count++;

                            parameter.multiCheck = new bool[count];

                            for (int i = 0; i < count; i++)
                                if (items[i] != "")
                                    parameter.multiCheck[i] = Convert.ToBoolean(items[i]);
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_MULINT:
                        {
                            parameter.type = SettingsItemTypes.MulInt;
                            parameter.minval = Convert.ToInt32(attrib["min"].Value);
                            parameter.maxval = Convert.ToInt32(attrib["max"].Value);

                            // Uses the same split-and-count rule as the multi-check case, so
                            // "5|7|" gives [5,7]; a non-numeric piece makes Convert.ToInt32 throw,
                            // and the outer catch wraps it.
                            string[] items = xNode.SelectSingleNode("Value").InnerText.Split(Constants.MULTISTRING_DELIMITER);

                            int count = 0;
                            foreach (var item in items)
                                if (item != "")
                                    count++;

                            parameter.multiVal = new int[count];

                            for (int i = 0; i < count; i++)
                                if (items[i] != "")
                                    parameter.multiVal[i] = Convert.ToInt32(items[i]);
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_MULSTRINGS:
                        {
                            parameter.type = SettingsItemTypes.MulStr;
                            parameter.maxlen = Convert.ToInt32(attrib["maxlen"].Value);

                            // Only non-empty pieces are counted, so an empty string cannot survive
                            // as an element.
                            string[] items = xNode.SelectSingleNode("Value").InnerText.Split(Constants.MULTISTRING_DELIMITER);

                            int count = 0;
                            foreach (var item in items)
                                if (item != "")
                                    count++;

                            parameter.multiStr = new string[count];

                            for (int i = 0; i < count; i++)
                                if (items[i] != "")
                                    parameter.multiStr[i] = items[i];
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_MULENUM:
                        {
                            parameter.type = SettingsItemTypes.MulEnum;
                            parameter.values = attrib["values"].Value.Split(',');
                            parameter.valuenames = attrib[culture].Value.Split(',');

                            string[] items = xNode.SelectSingleNode("Value").InnerText.Split(Constants.MULTISTRING_DELIMITER);

                            int count = 0;
                            foreach (var item in items)
                                if (item != "")
                                    count++;

                            parameter.multiSel = new int[count];

                            for (int i = 0; i < count; i++)
                            {
                                int selectedIndex = 0;
                                // Each index is parsed like the single enumeration: unparsable
                                // text, negatives and indexes above the value count all become 0.
                                int.TryParse(items[i], out selectedIndex);
                                if (parameter.values.Length < selectedIndex || selectedIndex < 0) //Перестраховка от плохого конфига
                                    selectedIndex = 0;
                                parameter.multiSel[i] = selectedIndex;

                                if (parameter.multiSel[i] == -1)
                                   parameter.multiSel[i] = 0;
                            }
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_SCHEDULE:
                        {
                            parameter.type = SettingsItemTypes.Schedule;
                            // The Value text goes to the CamSchedule constructor; any failure
                            // there is wrapped like the other cases.
                            parameter.varObj = new CamSchedule(xNode.SelectSingleNode("Value").InnerText);
                            break;
                        }
                    case Constants.SAVE_ELEMENT_TYPE_MULSCHEDULE:
                        {
                            parameter.type = SettingsItemTypes.MulSchedule;

                            string[] items = xNode.SelectSingleNode("Value").InnerText.Split(Constants.MULTISTRING_DELIMITER);

                            int count = 0;
                            foreach (var item in items)
                                if (item != "")
                                    count++;

                            parameter.multiVarObj = new object[count];

                            // Builds one CamSchedule per counted piece, taken from the front of
                            // the split, so for "a|b|" only a and b are parsed.
                            for (int i = 0; i < count; i++)
                                parameter.multiVarObj[i] = new CamSchedule(items[i]);
                            break;
                        }
                    default:
                       // Thrown inside the try, so the catch below wraps it in a second
                       // ParameterContentException for the same name.
                       throw new ParameterContentException(parameter.name);
                }
            }
            catch(Exception ex)
            {
                throw new ParameterContentException(parameter.name, ex);
            }

            return parameter;
        }

        /// <summary>
        /// Handles the archive and definition as LoadFromRepository does. Each matched node gets
        /// its Value text replaced and then goes through convertNode, and a new description is
        /// added. Exceptions, including those from convertNode, are published and swallowed, which
        /// leaves the descriptions added before the failure.
        /// </summary>
        public void LoadParamsFromRepository(List<SettingsItemDescription> parameters, ref string model, ref string firmware, Guid id, ref bool isProtected, ref string pwdHash)
        {
            try
            {
                string extractPath = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
                DirectoryInfo directoryInfo = new DirectoryInfo(extractPath);

                ZipFile.ExtractToDirectory(Filename, extractPath);

                StreamReader reader = new StreamReader(directoryInfo.GetFiles()[0].FullName);

                model = reader.ReadLine();
                firmware = reader.ReadLine();
                id = new Guid(reader.ReadLine());
                isProtected = Convert.ToBoolean(reader.ReadLine());
                pwdHash = reader.ReadLine();

                XmlDocument document = new XmlDocument();

                try
                {
                    document.Load(GetSettingsFilePath(model, firmware));
                }
                catch (Exception ex)
                {
                    throw new SettingsFilesMissingException(model, firmware, ex);
                }

                XmlNodeList nodeList = document.SelectNodes("//Parameters");

                Dictionary<string, XmlNode> nameOfParameter = new Dictionary<string, XmlNode>();

                foreach (XmlNode node in nodeList)
                {
                    try
                    {
                        if (node.SelectSingleNode(Constants.SAVE_ELEMENT_NAME) != null)
                            nameOfParameter.Add(node.SelectSingleNode(Constants.SAVE_ELEMENT_NAME).InnerText, node);
                    }
                    catch (Exception ex)
                    {
                        throw new TemplateFieldException(
                            node.SelectSingleNode(Constants.SAVE_ELEMENT_NAME).InnerText, ex);
                    }
                }

                string line;
                string value = "";
                string name = Constants.SAVE_ELEMENT_NAME;

                while ((line = reader.ReadLine()) != null)
                {
                    // The name is the text before the first space and the value is everything
                    // after it: "Title My cam" gives Title and "My cam". A line with no space
                    // makes Substring throw, which ends the load.
                    name = line.Split(' ')[0];
                    value = line.Substring(name.Length + 1);

                    if (nameOfParameter.ContainsKey(name))
                    {
                        XmlNode node = nameOfParameter[name];
                        // The definition node is edited in place before conversion, so a later
                        // line with the same name overwrites it; each line still adds its own
                        // converted description.
                        node.SelectSingleNode("Value").InnerText = value;
                        parameters.Add(convertNode(node));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Writes the same text layout as SaveToRepository, but from typed descriptions. The header
        /// carries an empty Guid, false for protection and an empty password line, so a later load
        /// reports the template as unprotected.
        /// </summary>
        public void SaveParamsToRepository(List<SettingsItemDescription> parameters, string model, string firmware)
        {
            string tempFile = Path.GetTempFileName();

            StreamWriter streamWriter = new StreamWriter(tempFile);

            streamWriter.WriteLine(model);
            streamWriter.WriteLine(firmware);
            streamWriter.WriteLine(Guid.Empty.ToString());
            streamWriter.WriteLine("false");
            streamWriter.WriteLine();

            foreach (SettingsItemDescription parameter in parameters)
            {
				//ВП отбираем т.к. они зависят от камеры
				if(parameter.name == "MAC" || parameter.name == "WF_MAC")
                    continue;

                switch (parameter.type)
                {
                    case SettingsItemTypes.Checkbox:
                        {                            
                            streamWriter.WriteLine(parameter.name + " " + parameter.Check.ToString());
                            break;
                        }
                    case SettingsItemTypes.Enumeration:
                        {
                            // A negative selection is stored as 0 and is also written back to the
                            // caller's description.
                            if (parameter.selvalIndex < 0)
                                parameter.selvalIndex = 0;
                            streamWriter.WriteLine(parameter.name + " " + parameter.selvalIndex.ToString());
                            break;
                        }
                    case SettingsItemTypes.Integer:
                        {
                            streamWriter.WriteLine(parameter.name + " " + parameter.defval.ToString());
                            break;
                        }
                    case SettingsItemTypes.Str:
                        {
                            streamWriter.WriteLine(parameter.name + " " + parameter.defstrval);
                            break;
                        }
                    case SettingsItemTypes.Schedule:
                        {
                            // A varObj that is not a CamSchedule becomes null under 'as', and the
                            // ToString call then throws; nothing in this method catches it.
                            streamWriter.WriteLine(parameter.name + " " + ((parameter.varObj as CamSchedule).ToString()));
                            break;
                        }
                    case SettingsItemTypes.MulCheck:                       
                        {
                            // Joins the flags with '|' and trims the final delimiter, so
                            // [true,false] is written as "Name True|False". An empty array writes
                            // "Name " alone, which loads back as an empty array.
                            streamWriter.Write(parameter.name + " ");
                            string multiStr = "";
                            foreach (bool boolVal in parameter.multiCheck)
                                multiStr += boolVal.ToString() + Constants.MULTISTRING_DELIMITER;
                            if (multiStr.Contains(Constants.MULTISTRING_DELIMITER.ToString()))
                                multiStr = multiStr.Remove(multiStr.Length - 1);

                            streamWriter.WriteLine(multiStr);
                            break;
                        }
                    case SettingsItemTypes.MulEnum:
                        {
                            // Indexes go straight to the writer, so multiStr stays empty, the trim
                            // never runs and the line ends in '|': [2,-1] is written as "Name
                            // 2|0|". convertNode's count of non-empty pieces discards that
                            // trailing piece.
                            streamWriter.Write(parameter.name + " ");
                            string multiStr = "";
                            foreach (int i in parameter.multiSel)
                            {
                                if (i < 0)
                                    streamWriter.Write(0.ToString() + Constants.MULTISTRING_DELIMITER);
                                else
                                    streamWriter.Write(i.ToString() + Constants.MULTISTRING_DELIMITER);
                            }
                            if (multiStr.Contains(Constants.MULTISTRING_DELIMITER.ToString()))
                                multiStr = multiStr.Remove(multiStr.Length - 1);

                            streamWriter.WriteLine(multiStr);
                            break;
                        }
                    case SettingsItemTypes.MulInt:
                        {
                            // Written the same way as the multi-enumeration case, with a trailing
                            // '|': [5,7] gives "Name 5|7|".
                            streamWriter.Write(parameter.name + " ");
                            string multiStr = "";
                            foreach (int i in parameter.multiVal)
                                streamWriter.Write(i.ToString() + Constants.MULTISTRING_DELIMITER);
                            if (multiStr.Contains(Constants.MULTISTRING_DELIMITER.ToString()))
                                multiStr = multiStr.Remove(multiStr.Length - 1);

                            streamWriter.WriteLine(multiStr);
                            break;
                        }
                    case SettingsItemTypes.MulStr:
                        {
                            // Each string is written as given, followed by '|'; convertNode later
                            // splits on '|' and drops empty pieces.
                            streamWriter.Write(parameter.name + " ");
                            string multiStr = "";
                            foreach (string s in parameter.multiStr)
                                streamWriter.Write(s + Constants.MULTISTRING_DELIMITER);
                            if (multiStr.Contains(Constants.MULTISTRING_DELIMITER.ToString()))
                                multiStr = multiStr.Remove(multiStr.Length - 1);

                            streamWriter.WriteLine(multiStr);
                            break;
                        }
                    case SettingsItemTypes.MulSchedule:
                        {
                            // Each schedule's ToString text is followed by '|', which is the form
                            // convertNode splits back into CamSchedule objects.
                            streamWriter.Write(parameter.name + " ");
                            string multiStr = "";
                            foreach (CamSchedule s in parameter.multiVarObj)
                                streamWriter.Write(s.ToString() + Constants.MULTISTRING_DELIMITER);
                            if (multiStr.Contains(Constants.MULTISTRING_DELIMITER.ToString()))
                                multiStr = multiStr.Remove(multiStr.Length - 1);

                            streamWriter.WriteLine(multiStr);
                            break;
                        }
                    default:
                        // A type with no case here writes no line, so that parameter is absent
                        // from the archive.
                        continue;
                }
            }
            
            streamWriter.Close();
            streamWriter.Dispose();

            if (File.Exists(Filename))
                File.Delete(Filename);

            using (ZipArchive archive = ZipFile.Open(Filename, ZipArchiveMode.Create))
                archive.CreateEntryFromFile(tempFile, Path.GetFileName(tempFile));

            File.Delete(tempFile);
        }

        /// <summary>
        /// Builds a definition document in the layout that the load methods and convertNode read: a
        /// ParameterDefinitions root with Model, Firmware and one Parameters element per
        /// description. Filling in null ruValueNames or enValueNames changes the caller's
        /// descriptions. Any exception in the loop is swallowed, and camDescription then holds only
        /// the parameters completed before it.
        /// </summary>
        public void SaveParamsAsTemplate(List<SettingsItemDescription> parameters, string model, string firmware, out XmlDocument camDescription)
        {
            camDescription = new XmlDocument();
            XmlDeclaration declaration = camDescription.CreateXmlDeclaration("1.0", "utf-8", null);

            XmlElement xmlCamConfig = camDescription.CreateElement("ParameterDefinitions");
            // There is no root yet, so DocumentElement is null and InsertBefore appends; the
            // declaration comes first and the root after it.
            camDescription.InsertBefore(declaration, camDescription.DocumentElement);
            camDescription.AppendChild(xmlCamConfig); 

            XmlElement xmlModelName = camDescription.CreateElement("Model");
            XmlText modelText = camDescription.CreateTextNode(model);
            xmlCamConfig.AppendChild(xmlModelName);
            xmlModelName.AppendChild(modelText); 

            XmlElement xmlFirmware = camDescription.CreateElement("Firmware"); 
            XmlText xmlFirmwareText = camDescription.CreateTextNode(firmware);
            xmlCamConfig.AppendChild(xmlFirmware); 
            xmlFirmware.AppendChild(xmlFirmwareText);

            try
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    // Only MAC is skipped here; WF_MAC, which SaveParamsToRepository leaves out,
                    // is kept.
                    SettingsItemDescription parameter = parameters[i];

					//ВП отбираем т.к. они зависят от камеры
					if(parameter.name == "MAC")
                        continue;

					//Всех объекты
                    XmlElement xmlParameter = camDescription.CreateElement("Parameters"); 
                    XmlElement xmlParameterName = camDescription.CreateElement(Constants.SAVE_ELEMENT_NAME); 
                    XmlElement xmlPath = camDescription.CreateElement("Path");
                    XmlElement xmlPathRu = camDescription.CreateElement("ru-RU");
                    XmlElement xmlPathEn = camDescription.CreateElement("en-US");
                    XmlElement xmlValue = camDescription.CreateElement("Value");

                    XmlText xmlParameterNameText = camDescription.CreateTextNode(parameter.name);
                    // Path is group plus name. group ends in a dot, so "Video.Main." and "Rate"
                    // give "Video.Main.Rate", which convertNode splits back into segments.
                    XmlText xmlPathText = camDescription.CreateTextNode(parameter.group + parameter.name);
                    // The path texts for each language go into elements named after the culture,
                    // and convertNode picks one by the thread culture.
                    XmlText xmlPathTextRu = camDescription.CreateTextNode(parameter.ruPath);
                    XmlText xmlPathTextEn = camDescription.CreateTextNode(parameter.enPath);
                    string xmlValueText = "";

                    // A type with no case leaves Value with no type attribute and empty text,
                    // which convertNode rejects with ParameterContentException.
                    switch (parameter.type)
                    {
                        case SettingsItemTypes.Checkbox:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_CHECK);
                                // Written as lowercase true or false; convertNode parses either
                                // case.
                                xmlValueText = parameter.Check.ToString().ToLower();
                                break;
                            }
                        case SettingsItemTypes.Enumeration:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_ENUM);

                                string values = "";
                                foreach (string s in parameter.values)
                                    values += s + ',';
                                if (values != "")
                                    values = values.Remove(values.Length - 1);
                                xmlValue.SetAttribute("values", values);

                                string ruValueNames = "";

                                // Missing display names default to a copy of the raw values, so
                                // values ["0","1"] produce ru-RU="0,1". The copy is also stored
                                // back on the description.
                                if (parameter.ruValueNames == null)
                                {
                                    parameter.ruValueNames = new string[parameter.values.Length];
                                    Array.Copy(parameter.values, parameter.ruValueNames, parameter.values.Length);
                                }

                                foreach (string s in parameter.ruValueNames)
                                    ruValueNames += s + ',';
                                if (ruValueNames != "")
                                    ruValueNames = ruValueNames.Remove(ruValueNames.Length - 1);
                                xmlValue.SetAttribute("ru-RU", ruValueNames);

                                string enValueNames = "";

                                if (parameter.enValueNames == null)
                                {
                                    parameter.enValueNames = new string[parameter.values.Length];
                                    Array.Copy(parameter.values, parameter.enValueNames, parameter.values.Length);
                                }
                                
                                foreach (string s in parameter.enValueNames)
                                    enValueNames += s + ',';
                                if (enValueNames != "")
                                    enValueNames = enValueNames.Remove(enValueNames.Length - 1);
                                xmlValue.SetAttribute("en-US", enValueNames);

                                // A negative selection is written as 0, which is the value
                                // convertNode would use for it on load.
                                if (parameter.selvalIndex >= 0)
                                    xmlValueText = parameter.selvalIndex.ToString();
                                else
                                    xmlValueText = 0.ToString();
                                break;
                            }
                        case SettingsItemTypes.Integer:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_INT);
                                xmlValue.SetAttribute("min", parameter.minval.ToString());
                                xmlValue.SetAttribute("max", parameter.maxval.ToString());
                                xmlValueText = parameter.defval.ToString();
                                break;
                            }
                        case SettingsItemTypes.Str:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_STRING);
                                xmlValue.SetAttribute("maxlen", parameter.maxlen.ToString());
                                xmlValueText = parameter.defstrval;
                                break;
                            }
                        case SettingsItemTypes.MulCheck:
                            {                                
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_MULCHECK);

                                foreach (bool boolVal in parameter.multiCheck)
                                    xmlValueText += boolVal.ToString().ToLower() + Constants.MULTISTRING_DELIMITER;
                                if (xmlValueText != "")
                                    xmlValueText = xmlValueText.Remove(xmlValueText.Length - 1);
                                break;
                            }
                        case SettingsItemTypes.MulEnum:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_MULENUM);

                                string values = "";
                                foreach (string s in parameter.values)
                                    values += s + ',';
                                if (values != "")
                                    values = values.Remove(values.Length - 1);
                                xmlValue.SetAttribute("values", values);

                                {
                                    string ruValueNames = "";

                                    if (parameter.ruValueNames == null)
                                    {
                                        parameter.ruValueNames = new string[parameter.values.Length];
                                        Array.Copy(parameter.values, parameter.ruValueNames, parameter.values.Length);
                                    }

                                    foreach (string s in parameter.ruValueNames)
                                        ruValueNames += s + ',';
                                    if (ruValueNames != "")
                                        ruValueNames = ruValueNames.Remove(ruValueNames.Length - 1);
                                    xmlValue.SetAttribute("ru-RU", ruValueNames);
                                    {
                                        string enValueNames = "";

                                        if (parameter.enValueNames == null)
                                        {
                                            parameter.enValueNames = new string[parameter.values.Length];
                                            Array.Copy(parameter.values, parameter.enValueNames, parameter.values.Length);
                                        }

                                        foreach (string s in parameter.enValueNames)
                                            enValueNames += s + ',';
                                        if (enValueNames != "")
                                            enValueNames = enValueNames.Remove(enValueNames.Length - 1);
                                        xmlValue.SetAttribute("en-US", enValueNames);

                                        // Negative selections become 0 and the final '|' is
                                        // trimmed: [1,-1] gives "1|0".
                                        foreach (int selectedIndex in parameter.multiSel)
                                            {
                                            if(selectedIndex >= 0)
                                                xmlValueText += selectedIndex.ToString() + Constants.MULTISTRING_DELIMITER;
                                            else
                                                xmlValueText += 0.ToString() + Constants.MULTISTRING_DELIMITER;
                                            }
                                        if (xmlValueText != "")
                                            xmlValueText = xmlValueText.Remove(xmlValueText.Length - 1);
                                        // The brace blocks around this code only scope locals;
                                        // this break still ends the switch section.
                                        break;
                                    }
                                }
                            }
                        case SettingsItemTypes.MulInt:
                            {                                
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_MULINT);
                                xmlValue.SetAttribute("min", parameter.minval.ToString());
                                xmlValue.SetAttribute("max", parameter.maxval.ToString());

                                // Joined with '|' with the final delimiter trimmed: [5,7] gives
                                // "5|7".
                                foreach (int intVal in parameter.multiVal)
                                    xmlValueText += intVal.ToString() + Constants.MULTISTRING_DELIMITER;
                                if (xmlValueText != "")
                                    xmlValueText = xmlValueText.Remove(xmlValueText.Length - 1);
                                break;
                            }
                        case SettingsItemTypes.MulStr:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_MULSTRINGS);
                                xmlValue.SetAttribute("maxlen", parameter.maxlen.ToString());

                                foreach (string strVal in parameter.multiStr)
                                    xmlValueText += strVal + Constants.MULTISTRING_DELIMITER;
                                if (xmlValueText != "")
                                    xmlValueText = xmlValueText.Remove(xmlValueText.Length - 1);
                                break;
                            }
                        case SettingsItemTypes.Schedule:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_SCHEDULE);

                                // A varObj that is not a CamSchedule throws here. The empty catch
                                // then ends the build, and this parameter is left out.
                                xmlValueText = (parameter.varObj as CamSchedule).ToString();

                                break;
                            }
                        case SettingsItemTypes.MulSchedule:
                            {
                                xmlValue.SetAttribute("type", Constants.SAVE_ELEMENT_TYPE_MULSCHEDULE);                                

                                foreach (CamSchedule schedule in parameter.multiVarObj)
                                    xmlValueText += schedule.ToString() + Constants.MULTISTRING_DELIMITER;
                                if (xmlValueText != "")
                                    xmlValueText = xmlValueText.Remove(xmlValueText.Length - 1);
                                break;
                            }
                    }

                    // Children are attached only after the switch succeeds, so a parameter that
                    // throws never reaches the document. The readers look children up by name, so
                    // their order does not matter.
                    XmlText xmlValueTextNode = camDescription.CreateTextNode(xmlValueText);
                    {
                        xmlCamConfig.AppendChild(xmlParameter);
                        xmlParameter.AppendChild(xmlParameterName);
                        xmlParameter.AppendChild(xmlPath);
                        xmlParameter.AppendChild(xmlPathRu);
                        xmlParameter.AppendChild(xmlPathEn);
                        xmlParameter.AppendChild(xmlValue);
                        xmlParameterName.AppendChild(xmlParameterNameText);
                        xmlPath.AppendChild(xmlPathText);
                        xmlPathRu.AppendChild(xmlPathTextRu);
                        xmlPathEn.AppendChild(xmlPathTextEn);
                        xmlValue.AppendChild(xmlValueTextNode); 
                    }
                }
            }
            catch 
            {
            } 
        }
    }
}
