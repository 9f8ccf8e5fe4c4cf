/*
 * Draws the characters of an on-screen menu font as lists of pixel-aligned rectangles. Each glyph
 * is a subclass of OsdCharacter that overrides CreateRectangles. A base constructor stores the
 * origin and height and then calls that override once, which fills the shared rectangles list.
 * GetCharacter is the usual entry point: it maps a char to the matching subclass and passes the
 * origin and height through. Position and height are fixed into the rectangles at construction, so
 * a glyph drawn somewhere else needs a new object.
 */
using System.Collections.Generic;

using System.Drawing;

namespace VisualComponents
{
    /// <summary>
    /// Класс, описывающий символ экранного меню, служит базовым классом для всех остальных символов
    /// </summary>
    public class OsdCharacter
    {

		#region Конструкторы
		
		/// <summary>
		/// Position stays at 0,0 and height at its initializer value of 9. The virtual
		/// CreateRectangles call dispatches to the subclass override. That override runs before the
		/// subclass constructor body, so it can rely only on fields set here or by initializers.
		/// </summary>
		public OsdCharacter()
		{
		    CreateRectangles();
		}
		
		/// <summary>
		/// Stores the top-left origin before building the rectangles, because every override
		/// offsets its rectangles from x and y. Height keeps its default of 9.
		/// </summary>
		public OsdCharacter(int x, int y)
		{
		    this.x = x;
		    this.y = y;
		    CreateRectangles();
		}
		
		/// <summary>
		/// Writes the height field directly rather than through the Height setter. A value other
		/// than 9 or 11 is kept as given and used by the glyph arithmetic. For example, passing 13
		/// gives OsdCharacter_O a side stroke of 11 rows.
		/// </summary>
		public OsdCharacter(int x, int y, int height)
		{
		    this.x = x;
		    this.y = y;
		    this.height = height;
		    CreateRectangles();
		}
		
		#endregion


		#region Свойства

        /// <summary>
        /// Прямоугольники, которые образуют 2-й слой символа
        /// </summary>
        public List<Rectangle> Rectangles
        {
            // Returns the stored list itself, not a copy, so any change a caller makes alters the
            // glyph. The list is filled once, during construction.
            get { return rectangles; }
        }
        
        /// <summary>
        /// Указывает, что текущий символ является знаком препинания
        /// </summary>
        public virtual bool IsPunctuation
        {
            // Returns the isPunctuation field, which is false unless a subclass sets it.
            get { return isPunctuation; }
        }
        
        /// <summary>
        /// Координата X текущего символа
        /// </summary>
        public int X
        {
            get { return x; }
            // Changing X after construction does not move the rectangles already built; they keep
            // the x they were computed with.
            set { x = value; }
        }
        
        /// <summary>
        /// Координата Y текущего символа
        /// </summary>
        public int Y
        {
            get { return y; }
            // As with X, the existing rectangles keep the y they were built from.
            set { y = value; }
        }
        
        /// <summary>
        /// Высота текущего символа
        /// </summary>
        public int Height
        {
            get { return height; }
            set
            {
            	// Only 9 and 11 are accepted; anything else, such as 10 or 0, becomes 9. The
            	// rectangles are not rebuilt, so the new height affects only later readers of the
            	// property.
            	if (value == 9 || value == 11)
            	{
            	    height = value;
            	}
            	else
            	{
            	    height = 9;
            	}
            }
        }
        
        /// <summary>
        /// Ширина текущего символа
        /// </summary>
        public virtual int Width
        {
        	// Horizontal advance in pixels. It is 5 unless a subclass overrides it; the dot and
        	// comma glyphs make it narrower.
        	get { return 5; }
        }

		#endregion
		
		#region Поля

		/// <summary>
		/// Прямоугольники, которые образуют 2-й слой символа
		/// </summary>
        protected List<Rectangle> rectangles = new List<Rectangle>();
        
        protected bool isPunctuation;
        
        /// <summary>
        /// Left edge of the glyph; each override adds its column offsets to it.
        /// </summary>
        protected int x;
        
        /// <summary>
        /// Top edge of the glyph; row offsets in the overrides are added to it.
        /// </summary>
        protected int y;
        
        /// <summary>
        /// The initializer runs before any constructor body, so the one- and two-argument
        /// constructors build glyphs at 9 rows.
        /// </summary>
        protected int height = 9;
        
        #endregion
        
        #region Методы

        /// <summary>
        /// Окончательно создает текущий символ (заполняет свойство Rectangles)
        /// </summary>
        protected virtual void CreateRectangles()
        {
        }

		#endregion
		
		#region Статические методы

		/// <summary>
		/// Фабричный метод, который получает СИМВОЛ и возвращает объект OsdCharacter
		/// </summary>
		/// <param name="character">Символ экранного меню</param>
		/// <returns>Объект OsdCharacter</returns>
        public static OsdCharacter GetCharacter(char character)
        {
            // Builds the glyph at origin 0,0 with height 9.
            return GetCharacter(character, 0, 0, 9);
        }

		/// <summary>
		/// Фабричный метод, который получает СИМВОЛ и возвращает объект OsdCharacter
		/// </summary>
		/// <param name="character">Символ экранного меню</param>
		/// <param name="x">Координата левой границы символа</param>
        /// <param name="y">Координата верхней границы символа</param>
        /// <param name="height">Высота символа</param>
		/// <returns>Объект OsdCharacter</returns>
        public static OsdCharacter GetCharacter(char character, int x, int y, int height)
        {  
            // Each case returns a new object, so two calls for the same char never share a
            // rectangles list. Several Latin letters and Cyrillic letters of the same shape map to
            // one class. For example, Latin 'B' and Cyrillic 'В' both give OsdCharacter_B.
            switch(character)
            {
                case 'B':
                case 'В':
                    return new OsdCharacter_B(x, y, height);
                case '0':
                // Digit zero, Latin 'O' and Cyrillic 'О' all share one glyph, so they render
                // identically.
                case 'O':
                case 'О':
                    return new OsdCharacter_O(x, y, height);
                case '1':
                    return new OsdCharacter_1(x, y, height);
                case '2':
                    return new OsdCharacter_2(x, y, height);
                case '3':
                // Cyrillic 'З' is drawn with the digit-three glyph.
                case 'З':
                    return new OsdCharacter_3(x, y, height);
                case '4':
                    return new OsdCharacter_4(x, y, height);
                case '5':
                    return new OsdCharacter_5(x, y, height);
                case '6':
                    return new OsdCharacter_6(x, y, height);
                case '7':
                    return new OsdCharacter_7(x, y, height);
                case '8':
                    return new OsdCharacter_8(x, y, height);
                case '9':
                    return new OsdCharacter_9(x, y, height);

                case 'q':
                    return new OsdCharacter_q(x, y, height);

                case 'w':
                    return new OsdCharacter_w(x, y, height);

                case 'e':
                case 'е':
                    return new OsdCharacter_e(x, y, height);

                case 'r':
                // Cyrillic lowercase 'г' is drawn with the Latin lowercase r glyph.
                case 'г':
                    return new OsdCharacter_r(x, y, height);

                case 't':
                    return new OsdCharacter_t(x, y, height);

                case 'y':
                // Cyrillic lowercase 'у' shares the Latin lowercase y glyph.
                case 'у':
                    return new OsdCharacter_y(x, y, height);

                case 'u':
                    return new OsdCharacter_u(x, y, height);

                case 'i':
                    return new OsdCharacter_i(x, y, height);

                case 'o':
                // Cyrillic lowercase 'о' maps to lowercase o, not to the capital O and zero glyph
                // above.
                case 'о':
                    return new OsdCharacter_o(x, y, height);

                case 'p':
                case 'р':
                    return new OsdCharacter_p(x, y, height);

                case 'a':
                case 'а':
                    return new OsdCharacter_a(x, y, height);

                case 's':
                    return new OsdCharacter_s(x, y, height);

                case 'd':
                    return new OsdCharacter_d(x, y, height);

                case 'f':
                    return new OsdCharacter_f(x, y, height);

                case 'g':
                    return new OsdCharacter_g(x, y, height);

                case 'h':
                    return new OsdCharacter_h(x, y, height);

                case 'j':
                    return new OsdCharacter_j(x, y, height);

                case 'k':
                    return new OsdCharacter_k(x, y, height);

                case 'l':
                    return new OsdCharacter_l(x, y, height);

                case 'z':
                    return new OsdCharacter_z(x, y, height);

                case 'x':
                case 'х':
                    return new OsdCharacter_x(x, y, height);

                case 'c':
                case 'с':
                    return new OsdCharacter_c(x, y, height);

                case 'v':
                    return new OsdCharacter_v(x, y, height);

                case 'b':
                    return new OsdCharacter_b(x, y, height);

                case 'n':
                    return new OsdCharacter_n(x, y, height);

                case 'm':
                    return new OsdCharacter_m(x, y, height);

                case 'Q':
                    return new OsdCharacter_Q(x, y, height);

                case 'W':
                    return new OsdCharacter_W(x, y, height);

                case 'E':
                case 'Е':
                    return new OsdCharacter_E(x, y, height);

                case 'R':
                    return new OsdCharacter_R(x, y, height);
                case 'T':
                case 'Т':
                    return new OsdCharacter_T(x, y, height);
                case 'Y':
                case 'У':
                    return new OsdCharacter_Y(x, y, height);
                case 'U':
                    return new OsdCharacter_U(x, y, height);
                case 'I':
                    return new OsdCharacter_I(x, y, height);
                case 'P':
                case 'Р':
                    return new OsdCharacter_P(x, y, height);

                case 'A':
                case 'А':
                    return new OsdCharacter_A(x, y, height);
                case 'S':
                    return new OsdCharacter_S(x, y, height);
                case 'D':
                    return new OsdCharacter_D(x, y, height);
                case 'F':
                    return new OsdCharacter_F(x, y, height);
                case 'G':
                    return new OsdCharacter_G(x, y, height);
                case 'H':
                case 'Н':
                    return new OsdCharacter_H(x, y, height);
                case 'J':
                    return new OsdCharacter_J(x, y, height);
                case 'K':
                // Cyrillic capital 'К' shares the Latin K glyph. Lowercase 'к' has its own class
                // further down.
                case 'К':
                    return new OsdCharacter_K(x, y, height);
                case 'L':
                    return new OsdCharacter_L(x, y, height);

                case 'Z':
                    return new OsdCharacter_Z(x, y, height);
                case 'X':
                case 'Х':
                    return new OsdCharacter_X(x, y, height);
                case 'C':
                case 'С':
                    return new OsdCharacter_C(x, y, height);
                case 'V':
                    return new OsdCharacter_V(x, y, height);
                case 'N':
                    return new OsdCharacter_N(x, y, height);
                case 'M':
                case 'М':
                    return new OsdCharacter_M(x, y, height);
                // From here the Cyrillic letters with no Latin look-alike get their own classes,
                // first lowercase and then capitals.
                case 'й':
                    return new OsdCharacter_й(x, y, height);

                case 'ц':
                    return new OsdCharacter_ц(x, y, height);

                case 'к':
                    return new OsdCharacter_к(x, y, height);

                case 'н':
                    return new OsdCharacter_н(x, y, height);

                case 'ш':
                    return new OsdCharacter_ш(x, y, height);

                case 'щ':
                    return new OsdCharacter_щ(x, y, height);

                case 'з':
                    return new OsdCharacter_з(x, y, height);

                case 'ъ':
                    return new OsdCharacter_ъ(x, y, height);

                case 'ф':
                    return new OsdCharacter_ф(x, y, height);

                case 'ы':
                    return new OsdCharacter_ы(x, y, height);

                case 'в':
                    return new OsdCharacter_в(x, y, height);

                case 'п':
                    return new OsdCharacter_п(x, y, height);

                case 'л':
                    return new OsdCharacter_л(x, y, height);

                case 'д':
                    return new OsdCharacter_д(x, y, height);

                case 'ж':
                    return new OsdCharacter_ж(x, y, height);

                case 'э':
                    return new OsdCharacter_э(x, y, height);

                case 'я':
                    return new OsdCharacter_я(x, y, height);

                case 'ч':
                    return new OsdCharacter_ч(x, y, height);

                case 'м':
                    return new OsdCharacter_м(x, y, height);

                case 'и':
                    return new OsdCharacter_и(x, y, height);

                case 'т':
                    return new OsdCharacter_т(x, y, height);

                case 'ь':
                    return new OsdCharacter_ь(x, y, height);

                case 'б':
                    return new OsdCharacter_б(x, y, height);

                case 'ю':
                    return new OsdCharacter_ю(x, y, height);

                case 'Й':
                    return new OsdCharacter_Й(x, y, height);
                case 'Ц':
                    return new OsdCharacter_Ц(x, y, height);
                case 'Г':
                    return new OsdCharacter_Г(x, y, height);
                case 'Ш':
                    return new OsdCharacter_Ш(x, y, height);
                case 'Щ':
                    return new OsdCharacter_Щ(x, y, height);
                case 'Ъ':
                    return new OsdCharacter_Ъ(x, y, height);
                case 'Ф':
                    return new OsdCharacter_Ф(x, y, height);
                case 'Ы':
                    return new OsdCharacter_Ы(x, y, height);
                case 'П':
                    return new OsdCharacter_П(x, y, height);
                case 'Л':
                    return new OsdCharacter_Л(x, y, height);
                case 'Д':
                    return new OsdCharacter_Д(x, y, height);
                case 'Ж':
                    return new OsdCharacter_Ж(x, y, height);
                case 'Э':
                    return new OsdCharacter_Э(x, y, height);
                case 'Я':
                    return new OsdCharacter_Я(x, y, height);
                case 'Ч':
                    return new OsdCharacter_Ч(x, y, height);
                case 'И':
                    return new OsdCharacter_И(x, y, height);
                case 'Ь':
                    return new OsdCharacter_Ь(x, y, height);
                case 'Б':
                    return new OsdCharacter_Б(x, y, height);
                case 'Ю':
                    return new OsdCharacter_Ю(x, y, height);

                // Punctuation and symbols. Each maps to exactly one class.
                case '*':
                    return new OsdCharacter_Asterisk(x, y, height);
                case ':':
                    return new OsdCharacter_TwoSpot(x, y, height);
                case '(':
                    return new OsdCharacter_Lrp(x, y, height);
                case ')':
                    return new OsdCharacter_Rrp(x, y, height);
                case '[':
                    return new OsdCharacter_Lsp(x, y, height);
                case ']':
                    return new OsdCharacter_Rsp(x, y, height);
                case '<':
                    return new OsdCharacter_Lap(x, y, height);
                case '>':
                    return new OsdCharacter_Rap(x, y, height);
                case '\'':
                    return new OsdCharacter_Apostrophe(x, y, height);
                case '\"':
                    return new OsdCharacter_DoubleApostrophe(x, y, height);
                case '\\':
                    return new OsdCharacter_BackSlash(x, y, height);
                case '/':
                    return new OsdCharacter_Slash(x, y, height);
                case '_':
                    return new OsdCharacter_Underscore(x, y, height);
                // The space has its own class, so it gets a Width and a place in the sequence like
                // any other glyph.
                case ' ':
                    return new OsdCharacter_Spacebar(x, y, height);
                case '#':
                    return new OsdCharacter_Sharp(x, y, height);
                case '@':
                    return new OsdCharacter_At(x, y, height);
                case '.':
                    return new OsdCharacter_Dot(x, y, height);
                case ',':
                    return new OsdCharacter_Comma(x, y, height);
                case '-':
                    return new OsdCharacter_Minus(x, y, height);
                case '+':
                    return new OsdCharacter_Plus(x, y, height);
                case '=':
                    return new OsdCharacter_Equals(x, y, height);
                case '№':
                    return new OsdCharacter_Number(x, y, height);
                case '?':
                    return new OsdCharacter_Question(x, y, height);
                // Any char not listed falls back to the asterisk glyph, for example '!', '{' or a
                // tab. The result is never null.
                default:
                    return new OsdCharacter_Asterisk(x, y, height);

            }
        }

		#endregion
    }   
}
