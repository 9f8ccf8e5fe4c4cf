/*
 * Defines grid layouts for video panels and stores them in the ViewTemplate database table.
 * ViewTemplate holds a layout's name, panel count, wide flag and a list of PanelDescription
 * rectangles, given in percent of the client area. The list is converted to and from a
 * BinaryFormatter byte array for the ViewData column. ViewTemplateManager is a singleton that
 * writes the built-in layouts on first use, skipping any whose name is already in the table. It
 * then rebuilds templates from rows looked up by name or by ID, with all table access going
 * through ViewManager.instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


namespace Peldatro.ViewManager
{
    /// <summary>
    /// A named layout: how many panels it has and where each one sits. It is built either from an
    /// array of rectangles or from the serialized bytes read out of the ViewData column.
    /// </summary>
    public class ViewTemplate
    {
        /// <summary>
        /// Stays 0 for templates built from an array, because only the byte-array constructor
        /// assigns it. Templates are given their ID only when they are read back from a database
        /// row.
        /// </summary>
        int viewTemplateID;
        public int ViewTemplateID
        {
            get { return viewTemplateID; }
        }

        /// <summary>
        /// Panel count, stored as passed in. It is not checked against the number of descriptions;
        /// ViewNum in the database is filled from this value.
        /// </summary>
        int panelNum;
        public int PanelNum
        {
            get { return panelNum; }
        }

        string name = "";
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Marks layouts drawn for a wider client area. The built-in layouts whose names end in
        /// "Wide" set it to true, and all the others set it to false.
        /// </summary>
        bool isWide;
        public bool IsWide
        {
            get { return isWide; }
            set { isWide = value; }
        }

        /// <summary>
        /// Holds one rectangle per panel, in the order the panels are numbered. The getter hands
        /// out the live list, so changes made through it affect what SavePanelDescription writes.
        /// </summary>
        List<PanelDescription> panelDiscriptionList;
        public List<PanelDescription> PanelDiscriptionList
        {
            get { return panelDiscriptionList; }
        }

        public ViewTemplate(String name, int panelNum, PanelDescription[] panelsDiscription)
        {
            // Any failure here, such as AddRange throwing on a null array, is rethrown as
            // TemplateCreateException carrying the template name. The name is assigned first so
            // the exception can report it.
            try
            {
                this.name = name;
                this.panelNum = panelNum;
                panelDiscriptionList = new List<PanelDescription>();
                panelDiscriptionList.AddRange(panelsDiscription);
            }
            catch (Exception e)
            {
                throw new TemplateCreateException(this.name, e);
            }
        }
        
        public ViewTemplate(int id, String name, int panelNum, byte[] panelsDiscription)
        {
            // A failure in LoadPanelDescription, for example bytes that do not deserialize to
            // List<PanelDescription>, is wrapped in TemplateCreateException. The name is already
            // set when that happens, but the ID is not.
            try
            {
                this.name = name;
                this.panelNum = panelNum;
                LoadPanelDescription(panelsDiscription);
                // Assigned only after the panel data loads, so the ID is never set on a template
                // whose construction fails.
                this.viewTemplateID = id;
            }
            catch (Exception e)
            {
                throw new TemplateCreateException(this.name, e);
            }
        }
        
        /// <summary>
        /// Serializes the panel list with BinaryFormatter into a memory stream and returns that
        /// stream's buffer. SaveTemplateToDB stores these bytes in ViewData, and
        /// LoadPanelDescription reads them back when the row is loaded.
        /// </summary>
        public byte[] SavePanelDescription()
        {
            MemoryStream mem = new MemoryStream();
            BinaryFormatter bFormatter = new BinaryFormatter();
            
            bFormatter.Serialize(mem, panelDiscriptionList);
            return mem.GetBuffer();
        }

        /// <summary>
        /// Replaces the whole panel list with the one deserialized from inData, so any earlier
        /// contents are dropped. A null array or bytes that are not a List&lt;PanelDescription&gt;
        /// throw, and the byte-array constructor wraps that exception.
        /// </summary>
        public void LoadPanelDescription(byte[] inData)
        {
            MemoryStream mem = new MemoryStream(inData);
            BinaryFormatter bFormatter = new BinaryFormatter();
            this.panelDiscriptionList = (List<PanelDescription>)bFormatter.Deserialize(mem);
        }
    }

    /// <summary>
    /// One panel rectangle, with Width, Height, X and Y all given in percent of the client area.
    /// For example, (50, 50, 50, 0) is the top-right quarter. The type is serializable because
    /// whole lists of it are stored through BinaryFormatter.
    /// </summary>
    [Serializable]
    public class PanelDescription
    {
        private float _width;
        public float Width
        {
            get { return _width; }
        }
        private float _height;
        public float Height
        {
            get { return _height; }
        }
        private float _x;
        public float X
        {
            get { return _x; }
        }
        private float _y;
        public float Y
        {
            get { return _y; }
        }

        /// <summary>
        /// The parameters come in the order width, height, x, y, but the fields are assigned
        /// position first. Callers must pass the size before the position.
        /// </summary>
        public PanelDescription(float width, float height, float x, float y)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Проверяет PanelDiscr-ы на равенство размеров панелей, возвращает
        /// true, если равно
        /// </summary>
        /// <param name="left">Левый операнд</param>
        /// <param name="right">Правый операнд</param>
        /// <returns>true если равно, иначе - false</returns>
        public static bool operator ==(PanelDescription left, PanelDescription right)
        {
            // Object.Equals is used here rather than ==, because == would call this same operator
            // again and recurse. When at least one side is null, the result is true only if both
            // are null.
            if (object.Equals(left, null) || object.Equals(right, null))
            {
                return (object.Equals(left, right));
            }
            // Compares all four floats exactly, with no tolerance. A rectangle of width 33.33f
            // therefore does not equal one of width 100.0f/3.
            return (left._height == right._height && left._width == right._width &&
                left._x == right._x && left._y == right._y);
        }

        /// <summary>
        /// Проверяет PanelDiscr-ы на неравенство размеров панелей, возвращает
        /// true, если НЕ равно
        /// </summary>
        /// <param name="left">Левый операнд</param>
        /// <param name="right">Правый операнд</param>
        /// <returns>true если НЕ равно, иначе - false</returns>
        public static bool operator !=(PanelDescription left, PanelDescription right)
        {
            // Левый или правый опреранд paвен null
            if (object.Equals(left, null) || object.Equals(right, null))
            {
                // Returns true when exactly one side is null and false when both are null, which
                // mirrors the == operator.
                return (!object.Equals(left, right));
            }
            
            // Repeats the comparison from == instead of negating it, so the two operators must be
            // kept in step if a field is added.
            if (left._height == right._height && left._width == right._width &&
                left._x == right._x && left._y == right._y)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Проверка на равенство исходного и переданного объекта
		/// </summary>
		/// <param name="obj">Объект, с которым идет сравнение</param>
        public override bool Equals(object obj)
        {
            // Two PanelDescription objects are compared by their rectangles through ==. Any other
            // object, or null, falls through to reference equality, which gives false for a
            // different type or for null.
            if (obj is PanelDescription)
            {
                return this == (PanelDescription)obj;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// XORs the hashes of the four floats, so equal rectangles get equal hashes. A square at
        /// (x, y) and one at (y, x) can collide because XOR does not depend on order.
        /// </summary>
        public override int GetHashCode()
        {
            return _height.GetHashCode() ^ _width.GetHashCode() ^ _x.GetHashCode() ^ _y.GetHashCode();
        }
    }

    /// <summary>
    /// Reads ViewTemplate rows through ViewManager.instance and makes sure the built-in layouts
    /// exist in that table.
    /// </summary>
    public class ViewTemplateManager
    {
        /// <summary>
        /// Created eagerly by the static initializer. The private constructor then writes the
        /// default templates, so the first access to instance already runs database lookups and
        /// possible inserts through ViewManager.instance.
        /// </summary>
        public static ViewTemplateManager instance = new ViewTemplateManager();
        private ViewTemplateManager()
        {
            WriteDefaultTemplateIntoDB();
        }

        public ViewTemplate GetTemplateByName(string templateName)
        {
            // Single quotes in the name are doubled so the name stays inside the quoted literal;
            // for example a'b becomes 'a''b'. A null name searches for the empty name.
            string condition = "VIEWTEMPLATENAME = '" + (templateName ?? "").Replace("'", "''") + "'";
            System.Data.DataRow dr = ViewManager.instance.GetTableRow("ViewTemplate", condition);

            // A name that matches no row throws TemplateCreateException with that name, instead of
            // returning null.
            if (dr == null)
                throw new TemplateCreateException(templateName);
            
            return CreateTemplateByDataRow(dr);
        }

        public ViewTemplate GetTemplateByID(int id)
        {
            // The ID is an int, so it is placed in the condition without quotes or escaping.
            string condition = "VIEWTEMPLATEID = " + id.ToString();
            System.Data.DataRow dr = ViewManager.instance.GetTableRow("ViewTemplate", condition);

            // A missing ID throws TemplateCreateException with the text "id = N".
            if (dr == null)
                throw new TemplateCreateException("id = " + id.ToString());

            return CreateTemplateByDataRow(dr);
        }

        /// <summary>
        /// Builds every built-in layout and inserts each one only if no row with its name exists
        /// yet. Existing rows are never updated, so changing the geometry here does not change a
        /// layout that is already stored under the same name.
        /// </summary>
        private void WriteDefaultTemplateIntoDB()
        {
            // A single panel filling the whole area.
            ViewTemplate template1x1 = new ViewTemplate("VT1x1", 1,
                new PanelDescription[] { new PanelDescription(100, 100, 0, 0) });
            template1x1.IsWide = false;
            
            if (!CheckTemplateInclude(template1x1))
                SaveTemplateToDB(template1x1);

            // Four quarter panels in row-major order: top-left, top-right, bottom-left,
            // bottom-right.
            ViewTemplate template2x2 = new ViewTemplate("VT2x2", 4,
                            new PanelDescription[] { new PanelDescription(50, 50, 0, 0),
                new PanelDescription(50, 50, 50, 0),
                new PanelDescription(50, 50, 0, 50),
                new PanelDescription(50, 50, 50, 50) });
            template2x2.IsWide = false;

            if (!CheckTemplateInclude(template2x2))
                SaveTemplateToDB(template2x2);

            const int num3x3 = 3;
            PanelDescription[] panels3x3 = new PanelDescription[num3x3 * num3x3];
            // Fills the grid row by row: index i*3+j is row i, column j, and each cell is 33.33%
            // square. For example, index 5 is i=1, j=2, which gives x=66.67 and y=33.33.
            for (int i = 0; i < num3x3; i++)
			{
                for (int j = 0; j < num3x3; j++)
				{
                    panels3x3[i*num3x3 + j] = new PanelDescription(100.0f/num3x3, 100.0f/num3x3, j*100.0f/num3x3, i*100.0f/num3x3); 
				}
			}
            ViewTemplate template3x3 = new ViewTemplate("VT3x3", num3x3 * num3x3, panels3x3);
            template3x3.IsWide = false;

            if (!CheckTemplateInclude(template3x3))
                SaveTemplateToDB(template3x3);

            const int num4x4 = 4;
            PanelDescription[] panels4x4 = new PanelDescription[num4x4 * num4x4];
            // The same row-major fill with 25% cells. For example, index 6 is i=1, j=2, which
            // gives x=50 and y=25.
            for (int i = 0; i < num4x4; i++)
            {
                for (int j = 0; j < num4x4; j++)
                {
                    panels4x4[i * num4x4 + j] = new PanelDescription(100.0f / num4x4, 100.0f / num4x4, j * 100.0f / num4x4, i * 100.0f / num4x4);
                }
            }
            ViewTemplate template4x4 = new ViewTemplate("VT4x4", num4x4 * num4x4, panels4x4);
            template4x4.IsWide = false;

            if (!CheckTemplateInclude(template4x4))
                SaveTemplateToDB(template4x4);

            const int num5x5 = 5;
            PanelDescription[] panels5x5 = new PanelDescription[num5x5 * num5x5];
            // The same row-major fill with 20% cells, making 25 panels.
            for (int i = 0; i < num5x5; i++)
            {
                for (int j = 0; j < num5x5; j++)
                {
                    panels5x5[i * num5x5 + j] = new PanelDescription(100.0f / num5x5, 100.0f / num5x5, j * 100.0f / num5x5, i * 100.0f / num5x5);
                }
            }
            ViewTemplate template5x5 = new ViewTemplate("VT5x5", num5x5 * num5x5, panels5x5);
            template5x5.IsWide = false;

            if (!CheckTemplateInclude(template5x5))
                SaveTemplateToDB(template5x5);

            const int num6x6 = 6;
            PanelDescription[] panels6x6 = new PanelDescription[num6x6 * num6x6];
            // The same row-major fill with 16.67% cells, making 36 panels.
            for (int i = 0; i < num6x6; i++)
            {
                for (int j = 0; j < num6x6; j++)
                {
                    panels6x6[i * num6x6 + j] = new PanelDescription(100.0f / num6x6, 100.0f / num6x6, j * 100.0f / num6x6, i * 100.0f / num6x6);
                }
            }
            ViewTemplate template6x6 = new ViewTemplate("VT6x6", num6x6 * num6x6, panels6x6);
            template6x6.IsWide = false;

            if (!CheckTemplateInclude(template6x6))
                SaveTemplateToDB(template6x6);

            // Six panels on a 3x3 grid. Index 0 is a 2x2 block (66.67% square) at the top-left,
            // indices 1 and 2 fill the right column above the bottom row, and indices 3 to 5 form
            // the bottom row at y=66.67.
            PanelDescription[] panels4in1 = new PanelDescription[6];
            const int num4in1 = 3;
            panels4in1[0] = new PanelDescription(100.0f / num4in1 * 2.0f,
                100.0f / num4in1 * 2.0f, 0, 0);
            panels4in1[1] = new PanelDescription(100.0f / num4in1,
                100.0f / num4in1, (100.0f / num4in1 * 2), 0);
            panels4in1[2] = new PanelDescription(100.0f / num4in1,
                100.0f / num4in1, (100.0f / num4in1 * 2), (100.0f / num4in1));
            // For i=3,4,5 the column is i-3, so x is 0, 33.33 and 66.67 while y stays at 66.67.
            for (int i = 3; i < 6; i++)
            {
                panels4in1[i] = new PanelDescription(100.0f / num4in1,
                    100.0f / num4in1, ((i - 3) * (100.0f / num4in1)), (2.0f * (100.0f / num4in1)));
            }
            ViewTemplate template4in1 = new ViewTemplate("VT4in1_3x3", 6, panels4in1);
            template4in1.IsWide = false;

            if (!CheckTemplateInclude(template4in1))
                SaveTemplateToDB(template4in1);

            // Thirteen panels on a 4x4 grid: a 2x2 center block at (25,25) surrounded by twelve
            // border cells. Indices follow each panel's top-left corner in reading order: top row
            // 0-3, then 4 left, 5 center, 6 right, then 7 and 8, then bottom row 9-12.
            const int num4in1c = 4;
            PanelDescription[] panels4in1c = new PanelDescription[num4in1c * num4in1c - 3];
            panels4in1c[5] = new PanelDescription(100.0f / num4in1c * 2, 
                100.0f / num4in1c * 2, (100.0f / num4in1c), (100.0f / num4in1c));
            for (int j = 0; j < num4in1c; j++)
            {
                int i = 0;
                // Because i is 0 here, i*4+j reduces to j, which places the top row at indices 0
                // to 3.
                panels4in1c[i * num4in1c + j] = new PanelDescription(100.0f / num4in1c,
                    100.0f / num4in1c, (j * 100.0f / num4in1c), (i * 100.0f / num4in1c));
            }
            {
                int i = 1;
                int j = 0;
                panels4in1c[4] = new PanelDescription(100.0f / num4in1c,
                    100.0f / num4in1c, (j * 100.0f / num4in1c), (i * 100.0f / num4in1c));
                j = num4in1c - 1;
                panels4in1c[6] = new PanelDescription(100.0f / num4in1c,
                    100.0f / num4in1c, (j * 100.0f / num4in1c), (i * 100.0f / num4in1c));
            }
            {
                int i = 2;
                int j = 0;
                panels4in1c[7] = new PanelDescription(100.0f / num4in1c,
                    100.0f / num4in1c, (j * 100.0f / num4in1c), (i * 100.0f / num4in1c));
                j = num4in1c - 1;
                panels4in1c[8] = new PanelDescription(100.0f / num4in1c,
                    100.0f / num4in1c, (j * 100.0f / num4in1c), (i * 100.0f / num4in1c));
            }
            {
                int i = 3;
                for (int j = 0; j < num4in1c; j++)
                {
                    // Subtracting 3 skips the three grid cells covered by the center block, so row
                    // 3 lands at indices 9 to 12 instead of 12 to 15.
                    panels4in1c[i * num4in1c + j - 3] = new PanelDescription(100.0f / num4in1c,
                        100.0f / num4in1c, (j * 100.0f / num4in1c), (i * 100.0f / num4in1c));
                }
            }
            ViewTemplate template4in1c = new ViewTemplate("VT4in1_4x4c", 
                4 * 4 - 3, panels4in1c);
            template4in1c.IsWide = false;
            if (!CheckTemplateInclude(template4in1c))
                SaveTemplateToDB(template4in1c);

            // Seventeen panels on a 5x5 grid: a 3x3 center block (60% square) at (20,20) at index
            // 6, surrounded by sixteen border cells numbered in reading order of their top-left
            // corners.
            const int num9in1c = 5;
            PanelDescription[] panels9in1c = new PanelDescription[num9in1c * num9in1c - 8];
            panels9in1c[6] = new PanelDescription((100.0f / num9in1c) * 3, (100.0f / num9in1c) * 3,
                (100.0f / num9in1c), (100.0f / num9in1c));
            {
                int i = 0;
                for (int j = 0; j < num9in1c; j++)
                {
                    panels9in1c[i * num9in1c + j] = new PanelDescription(100.0f / num9in1c,
                        100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
                }
            }
            {
                int i = 1;
                int j = 0;
                panels9in1c[5] = new PanelDescription(100.0f / num9in1c,
                    100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
                j = num9in1c - 1;
                panels9in1c[7] = new PanelDescription(100.0f / num9in1c,
                    100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
            }
            {
                int i = 2;
                int j = 0;
                panels9in1c[8] = new PanelDescription(100.0f / num9in1c,
                    100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
                j = num9in1c - 1;
                panels9in1c[9] = new PanelDescription(100.0f / num9in1c,
                    100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
            }
            {
                int i = 3;
                int j = 0;
                panels9in1c[10] = new PanelDescription(100.0f / num9in1c,
                    100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
                j = num9in1c - 1;
                panels9in1c[11] = new PanelDescription(100.0f / num9in1c,
                    100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
            }
            {
                int i = 4;
                for (int j = 0; j < num9in1c; j++)
                {
                    // Subtracting 8 accounts for the eight cells covered by the center block, so
                    // the bottom row goes to indices 12 to 16; the array holds 25 - 8 = 17 panels.
                    panels9in1c[i * num9in1c + j - 8] = new PanelDescription(100.0f / num9in1c,
                        100.0f / num9in1c, (j * 100.0f / num9in1c), (i * 100.0f / num9in1c));
                }
            }
            ViewTemplate template9in1c = new ViewTemplate("VT9in1_5x5c",
                5 * 5 - 8, panels9in1c);
            template9in1c.IsWide = false;
            if (!CheckTemplateInclude(template9in1c))
                SaveTemplateToDB(template9in1c);

            // Ten panels: two 50% squares across the top half, then the two lower rows of a 4x4
            // grid. The offset of 6 moves row 2 to indices 2-5 and row 3 to indices 6-9.
            const int num2x4in1 = 4;
            PanelDescription[] panels2x4in1 = new PanelDescription[num2x4in1 * num2x4in1 - 6];
            panels2x4in1[0] = new PanelDescription(100.0f / num2x4in1 * 2,
                100.0f / num2x4in1 * 2, 0, 0);
            panels2x4in1[1] = new PanelDescription(100.0f / num2x4in1 * 2,
                100.0f / num2x4in1 * 2, 100.0f / num2x4in1 * 2, 0);
            for (int i = 2; i < num2x4in1; i++)
            {
                for (int j = 0; j < num2x4in1; j++)
                {
                    panels2x4in1[i * num2x4in1 + j - 6] = new PanelDescription(100.0f / num2x4in1,
                        100.0f / num2x4in1, (j * 100.0f / num2x4in1), (i * 100.0f / num2x4in1));
                }
            }
            ViewTemplate template2x4in1 = new ViewTemplate("VT2x4in1_4x4", 4 * 4 - 6, panels2x4in1);
            template2x4in1.IsWide = false;
            if (!CheckTemplateInclude(template2x4in1))
                SaveTemplateToDB(template2x4in1);

            // One 66.66%-wide panel centered horizontally, since 16.665 + 66.66 + 16.665 = 99.99.
            ViewTemplate template1x1_W = new ViewTemplate("VT1x1Wide", 1,
                new PanelDescription[] { new PanelDescription(66.66f, 100, 16.665f, 0) });
            template1x1_W.IsWide = true;

            if (!CheckTemplateInclude(template1x1_W))
                SaveTemplateToDB(template1x1_W);

            // Three panels: a large one on the left and two half-height panels stacked on the
            // right.
            ViewTemplate template4in1_W = new ViewTemplate("VT4in1_3x2Wide", 3,
                            new PanelDescription[] { new PanelDescription(66.66f, 100f, 0, 0),
                new PanelDescription(33.33f, 50f, 66.66f, 0),
                new PanelDescription(33.33f, 50f, 66.66f, 50f)});
            template4in1_W.IsWide = true;

            if (!CheckTemplateInclude(template4in1_W))
                SaveTemplateToDB(template4in1_W);

            PanelDescription[] panels3x2 = new PanelDescription[6];
            for (int i = 0; i < 6; i++)
            {
                int row = 0, col = 0;
                // Indices 0 to 2 go to row 0 and indices 3 to 5 to row 1. For example, i=4 gives
                // column 1, row 1, which is x=33.33 and y=50.
                if (i < 3)
                {
                    col = i;
                }
                else
                {
                    col = i - 3;
                    row = 1;
                }
                panels3x2[i] = new PanelDescription(33.33f, 50f, 33.33f * col, row * 50f);
            }
            ViewTemplate template3x2_W = new ViewTemplate("VT3x2Wide", 6, panels3x2);
            template3x2_W.IsWide = true;

            if (!CheckTemplateInclude(template3x2_W))
                SaveTemplateToDB(template3x2_W);
            
            // Nine panels: eight 16.66x25 cells, then the large center panel at index 8. Indices
            // 0-3 form the left column at x=0 and indices 4-7 the right column at x=83.33.
            PanelDescription[] panels2_8_16in1 = new PanelDescription[9];
            for (int i = 0; i < 8; i++)
            {
                if (i < 4)
                {
                    panels2_8_16in1[i] = new PanelDescription(16.66f, 100.0f / 4, 0f, (100.0f / 4) * i);
                }
                else
                {
                    panels2_8_16in1[i] = new PanelDescription(16.66f, 100.0f / 4, 83.33f,
                        (100.0f / 4) * (i - 4));
                }
            }
            panels2_8_16in1[8] = new PanelDescription(66.66f, 100.0f, 16.66f, 0);
            ViewTemplate template2_8_16in1_W = new ViewTemplate("VT16in1_6x4Wide", 9,
                panels2_8_16in1);
            template2_8_16in1_W.IsWide = true;
            if (!CheckTemplateInclude(template2_8_16in1_W))
                SaveTemplateToDB(template2_8_16in1_W);

            // 6x4
            PanelDescription[] panels6x4 = new PanelDescription[24];
            // ii is the row counter. It goes up each time i reaches a multiple of 6 (but not 0),
            // and x uses the column i-6*ii. For example, i=13 gives ii=2, so x=16.66 and y=50. The
            // same variable is reset before each later grid loop.
            int ii = 0;
            for (int i = 0; i < 24; i++)
            {
                if ((i % 6 == 0) && (i != 0))
                    ii++;
                panels6x4[i] = new PanelDescription(16.66f, (100.0f / 4),
                    16.66f * (i - 6 * ii), (100.0f / 4) * ii);
            }
            ViewTemplate template6x4_W = new ViewTemplate("VT6x4Wide", 24,
                panels6x4);
            template6x4_W.IsWide = true;
            if (!CheckTemplateInclude(template6x4_W))
                SaveTemplateToDB(template6x4_W);

            // 4x3
            PanelDescription[] panels4x3 = new PanelDescription[4 * 3];
            ii = 0;
            // Twelve cells of 25x33.33 filled row by row, with a new row every 4 indices. For
            // example, i=9 gives ii=2 and column 1, so x=25 and y=66.66.
            for (int i = 0; i < 12; i++)
            {
                if ((i % 4 == 0) && (i != 0))
                    ii++;
                panels4x3[i] = new PanelDescription((100.0f / 4), 33.33f,
                    (100.0f / 4) * (i - 4 * ii), 33.33f * ii);
            }
            ViewTemplate template4x3_W = new ViewTemplate("VT4x3Wide", 12,
                panels4x3);
            template4x3_W.IsWide = true;
            if (!CheckTemplateInclude(template4x3_W))
                SaveTemplateToDB(template4x3_W);

            // 4в1_6x4
            PanelDescription[] panels4in1_6x4 = new PanelDescription[12];
            // Indices 0-7 form the same left and right columns of 16.66x25 cells as the nine-panel
            // layout above.
            for (int i = 0; i < 8; i++)
            {
                if (i < 4)
                {
                    panels4in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4, 0f, (100.0f / 4) * i);
                }
                else
                {
                    panels4in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4, 83.33f,
                        (100.0f / 4) * (i - 4));
                }
            }
            // Four 33.33x50 panels fill the middle area between the side columns: indices 8 and 9
            // on the top half, and 10 and 11 on the bottom half, at x=16.66 and x=49.99.
            for (int i = 0; i < 4; i++)
            {
                if (i < 2)
                {
                    panels4in1_6x4[i + 8] = new PanelDescription(33.33f, 100.0f / 2, 16.66f + 33.33f * i,
                        0);
                }
                else
                {
                    panels4in1_6x4[i + 8] = new PanelDescription(33.33f, 100.0f / 2, 16.66f + 33.33f * (i - 2),
                        50);
                }
            }
            ViewTemplate template4in1_6x4_W = new ViewTemplate("VT4c_6x4Wide", 12,
                panels4in1_6x4);
            template4in1_6x4_W.IsWide = true;
            if (!CheckTemplateInclude(template4in1_6x4_W))
                SaveTemplateToDB(template4in1_6x4_W);

            // 2в1_6x4
            PanelDescription[] panels2in1_6x4 = new PanelDescription[6 * 3];
            // Indices 0-5 form the top row at y=0, and indices 6-11 form the bottom row at y=75.
            for (int i = 0; i < 12; i++)
            {
                if (i < 6)
                {
                    panels2in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4, 16.66f * i, 0);
                }
                else
                {
                    panels2in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4, 16.66f * (i - 6), 75);
                }
            }
            // Indices 12-13 fill the middle rows on the left edge (y=25 and y=50), and indices
            // 14-15 fill the same rows on the right edge at x=83.33.
            for (int i = 0; i < 4; i++)
            {
                if (i < 2)
                {
                    panels2in1_6x4[i + 12] = new PanelDescription(16.66f, 100.0f / 4,
                        0, (100.0f / 4) + (100.0f / 4) * i);
                }
                else
                {
                    panels2in1_6x4[i + 12] = new PanelDescription(16.66f, 100.0f / 4,
                        83.33f, (100.0f / 4) + (100.0f / 4) * (i - 2));
                }
            }
            // The two large center panels. The expression 100 / 4 is integer division, but the
            // result is exactly 25, so y matches the float rows.
            panels2in1_6x4[16] = new PanelDescription(33.33f, 100.0f / 2, 16.66f, 100 / 4);
            panels2in1_6x4[17] = new PanelDescription(33.33f, 100.0f / 2, 100.0f / 2, 100 / 4);
            ViewTemplate template2in1_6x4_W = new ViewTemplate("VT2c_6x4Wide", 18,
                panels2in1_6x4);
            template2in1_6x4_W.IsWide = true;
            if (!CheckTemplateInclude(template2in1_6x4_W))
                SaveTemplateToDB(template2in1_6x4_W);

            // 2х9-в-1_6x4
            PanelDescription[] panels2x9in1_6x4 = new PanelDescription[6 + 2];
            // Two 50x75 panels side by side fill the top three quarters of the area.
            panels2x9in1_6x4[0] = new PanelDescription(100.0f / 2, 100.0f * 3 / 4, 0, 0);
            panels2x9in1_6x4[1] = new PanelDescription(100.0f / 2, 100.0f * 3 / 4, 100.0f / 2, 0);
            // Six 16.66x25 cells make the bottom row at y=75; for example, i=5 gives
            // x=16.66*3=49.98.
            for (int i = 2; i < 8; i++)
            {
                panels2x9in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4, 16.66f * (i - 2), 3 * 100.0f / 4);
            }
            ViewTemplate template2x9in1_6x4_W = new ViewTemplate("VT2x9in1_6x4Wide", 8,
                panels2x9in1_6x4);
            template2x9in1_6x4_W.IsWide = true;
            if (!CheckTemplateInclude(template2x9in1_6x4_W))
                SaveTemplateToDB(template2x9in1_6x4_W);

            // 3х4-в-1_6x4
            PanelDescription[] panels3x4in1_6x4 = new PanelDescription[3 + 3 * 4];
            // Three 33.33x50 panels across the top half.
            panels3x4in1_6x4[0] = new PanelDescription(33.33f, 100.0f / 2, 0, 0);
            panels3x4in1_6x4[1] = new PanelDescription(33.33f, 100.0f / 2, 33.33f, 0);
            panels3x4in1_6x4[2] = new PanelDescription(33.33f, 100.0f / 2, 66.66f, 0);
            // Indices 3-8 form the row at y=50, and indices 9-14 form the row at y=75.
            for (int i = 3; i < 15; i++)
            {
                if (i < 9)
                {
                    panels3x4in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4,
                        16.66f * (i - 3), 100.0f / 2);
                }
                else
                {
                    panels3x4in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4,
                        16.66f * (i - 9), (100.0f * 3) / 4);
                }
            }
            ViewTemplate template3x4in1_6x4_W = new ViewTemplate("VT3x4in1_6x4Wide", 15,
                panels3x4in1_6x4);
            template3x4in1_6x4_W.IsWide = true;
            if (!CheckTemplateInclude(template3x4in1_6x4_W))
                SaveTemplateToDB(template3x4in1_6x4_W);

            // 4x4-в-1_6x4
            PanelDescription[] panels4x4in1_6x4 = new PanelDescription[16 + 4 + 1];
            // kk here counts columns, not rows. It goes up every 4 indices, and y uses i-4*kk, so
            // each group of four fills one column from top to bottom.
            int kk = 0;
            for (int i = 0; i < 16; i++)
            {
                if ((i % 4 == 0) && (i != 0))
                    kk++;
                // Indices below 8 fill grid columns 0 and 1. Later indices shift the column by 2
                // to fill grid columns 4 and 5. For example, i=9 gives kk=2, so x=16.66*4=66.64
                // and y=25.
                if (i < 8)
                {
                    panels4x4in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4,
                        16.66f * kk, 100.0f / 4 * (i - 4 * kk));
                }
                else
                {
                    panels4x4in1_6x4[i] = new PanelDescription(16.66f, 100.0f / 4,
                        16.66f * (kk + 2), 100.0f / 4 * (i - 4 * kk));
                }
            }
            // Four cells in the two middle columns: indices 16-17 on the top row and 18-19 on the
            // bottom row at y=75.
            for (int i = 0; i < 4; i++)
            {
                if (i < 2)
                {
                    panels4x4in1_6x4[i + 16] = new PanelDescription(16.66f, 100.0f / 4, 33.33f + 16.66f * i, 0);
                }
                else
                {
                    panels4x4in1_6x4[i + 16] = new PanelDescription(16.66f, 100.0f / 4, 33.33f + 16.66f * (i - 2), (100.0f * 3) / 4);
                }
            }
            // The center panel spans columns 2-3 and rows 1-2, covering the middle of the grid.
            panels4x4in1_6x4[20] = new PanelDescription(33.33f, 100.0f / 2, 33.33f, 100.0f / 4);
            ViewTemplate template4x4in1_6x4_W = new ViewTemplate("VT4in1c_6x4Wide", 21,
                panels4x4in1_6x4);
            template4x4in1_6x4_W.IsWide = true;
            if (!CheckTemplateInclude(template4x4in1_6x4_W))
                SaveTemplateToDB(template4x4in1_6x4_W);

            // Forty cells of 12.5x20, with a new row every 8 indices.
            PanelDescription[] panels8x5 = new PanelDescription[8 * 5];
            ii = 0;
            for (int i = 0; i < panels8x5.Length; i++)
            {
                if ((i % 8 == 0) && (i != 0))
                    ii++;
                panels8x5[i] = new PanelDescription(100.0f / 8, (100.0f / 5),
                    (100.0f / 8) * (i - 8 * ii), (100.0f / 5) * ii);
            }
            ViewTemplate template8x5_W = new ViewTemplate("VT8x5Wide", 8 * 5,
                panels8x5);
            template8x5_W.IsWide = true;
            if (!CheckTemplateInclude(template8x5_W))
                SaveTemplateToDB(template8x5_W);

            // Forty-eight cells of 12.5x16.66, with a new row every 8 indices.
            PanelDescription[] panels8x6 = new PanelDescription[8 * 6];
            ii = 0;
            for (int i = 0; i < panels8x6.Length; i++)
            {
                if ((i % 8 == 0) && (i != 0))
                    ii++;
                panels8x6[i] = new PanelDescription(100.0f / 8, 16.66f,
                    (100.0f / 8) * (i - 8 * ii), 16.66f * ii);
            };
            ViewTemplate template8x6_W = new ViewTemplate("VT8x6Wide", 8 * 6,
                panels8x6);
            template8x6_W.IsWide = true;
            if (!CheckTemplateInclude(template8x6_W))
                SaveTemplateToDB(template8x6_W);

            // Fifty-four cells of about 11.11x16.67, with a new row every 9 indices.
            PanelDescription[] panels9x6 = new PanelDescription[9 * 6];
            ii = 0;
            for (int i = 0; i < panels9x6.Length; i++)
            {
                if ((i % 9 == 0) && (i != 0))
                    ii++;
                panels9x6[i] = new PanelDescription(11.111f, 16.667f,
                    11.111f * (i - 9 * ii), 16.667f * ii);
            }
            ViewTemplate template9x6_W = new ViewTemplate("VT9x6Wide", 9 * 6,
                panels9x6);
            template9x6_W.IsWide = true;
            if (!CheckTemplateInclude(template9x6_W))
                SaveTemplateToDB(template9x6_W);

            // Thirty-five cells of about 14.29x20, with a new row every 7 indices.
            PanelDescription[] panels7x5 = new PanelDescription[7 * 5];
            ii = 0;
            for (int i = 0; i < panels7x5.Length; i++)
            {
                if ((i % 7 == 0) && (i != 0))
                    ii++;
                panels7x5[i] = new PanelDescription(14.286f, (100.0f / 5),
                    14.286f * (i - 7 * ii), (100.0f / 5) * ii);
            }
            ViewTemplate template7x5_W = new ViewTemplate("VT7x5Wide", 7 * 5,
                panels7x5);
            template7x5_W.IsWide = true;
            if (!CheckTemplateInclude(template7x5_W))
                SaveTemplateToDB(template7x5_W);

            // Called once, after every default has been checked and any missing ones added.
            ViewManager.instance.SyncData();
        }

        /// <summary>
        /// Adds a new row and does not check for an existing name, so calling it directly can
        /// create duplicates; the defaults avoid this by calling CheckTemplateInclude first. Each
        /// field is written only if its column exists in the table, so a table without IsWide still
        /// accepts the row.
        /// </summary>
        public void SaveTemplateToDB(ViewTemplate vt)
        {
            ViewManager.instance.AddTableRow("ViewTemplate",
                delegate(System.Data.DataRow row)
                {
                    if (row.Table.Columns.Contains("ViewTemplateName"))
                        row["ViewTemplateName"] = vt.Name;
                    if (row.Table.Columns.Contains("ViewNum"))
                        row["ViewNum"] = vt.PanelNum;
                    if (row.Table.Columns.Contains("ViewData"))
                        row["ViewData"] = vt.SavePanelDescription();
                    if (row.Table.Columns.Contains("IsWide"))
                        row["IsWide"] = vt.IsWide;     
                });
        }

        /// <summary>
        /// ViewTemplateID, ViewTemplateName, ViewNum and ViewData are read without a column check
        /// and must be present. The ViewData bytes are deserialized by the ViewTemplate
        /// constructor.
        /// </summary>
        private ViewTemplate CreateTemplateByDataRow(System.Data.DataRow row)
        {
            ViewTemplate viewTemplate = new ViewTemplate(
                                            Convert.ToInt32(row["ViewTemplateID"]),
                                            (string)row["ViewTemplateName"],
                                            Convert.ToInt32(row["ViewNum"]),
                                            (byte[])row["ViewData"]);

            // IsWide is optional: a missing column leaves the constructor's false in place, and a
            // DBNull value also gives false.
            if (row.Table.Columns.Contains("IsWide"))
                viewTemplate.IsWide = row["IsWide"] != DBNull.Value ? 
                    Convert.ToBoolean(row["IsWide"]) : false;

            return viewTemplate;
        }

        /// <summary>
        /// Matches only by name, so a stored row with the same name but different panels still
        /// counts as present.
        /// </summary>
        private bool CheckTemplateInclude(ViewTemplate tpl)
        {
            return ViewManager.instance.FindTableRow("ViewTemplate",
                string.Format("ViewTemplateName = '{0}'", tpl.Name));
        }
    }
}
