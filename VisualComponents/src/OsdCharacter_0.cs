/*
 * Defines the glyph subclasses for digits, a Latin capital B and O, and punctuation. Each override
 * adds rectangles to the base list at offsets from x and y. Rows run from y to y + height - 1, and
 * columns from x to x + 4 on a 5-pixel-wide grid. Many shapes split the height with integer
 * division, so the same code serves 9- and 11-row glyphs; others use fixed row offsets or branch
 * on height == 9. Constructors only forward to the base constructors, which call CreateRectangles.
 */
namespace VisualComponents
{
    /// <summary>
    /// Glyph used for Latin 'B' and Cyrillic 'В'.
    /// </summary>
    class OsdCharacter_B : OsdCharacter
    {
        /// <summary>
        /// Leaves the origin at 0,0 and the height at 9; the base parameterless constructor still
        /// builds the rectangles.
        /// </summary>
        public OsdCharacter_B()
        {
        }
		
		public OsdCharacter_B(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_B(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Full-height left stem, with top, middle and bottom bars from x+1 to x+3. The right
            // side has two strokes split by the middle bar. With height 9, (height-1)/2 = 4 puts
            // the middle bar on row 4, and (height-3)/2 = 3 gives upper strokes on rows 1–3 and
            // lower strokes on rows 5–7. With height 11 these become row 5, then rows 1–4 and 6–9.
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 1) / 2, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 1), 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + (height - 3) / 2 + 2, 1, (height - 3) / 2));
        }
    }

    class OsdCharacter_O : OsdCharacter
    {
        public OsdCharacter_O()
        {
        }
		
		public OsdCharacter_O(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_O(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // The side strokes skip the first and last row, and the bars skip the corner columns,
            // which leaves the four corners empty. With height 9 the sides cover rows 1–7.
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
        }
    }

    class OsdCharacter_1 : OsdCharacter
    {
        public OsdCharacter_1()
        {
        }
		
		public OsdCharacter_1(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_1(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Flag pixels at columns 1–2 on row 1 lead into a full-height stem at column 3.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 1, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y, 1, height));
        }
    }

    class OsdCharacter_2 : OsdCharacter
    {
        public OsdCharacter_2()
        {
        }
		
		public OsdCharacter_2(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_2(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 3, 1));
            // The right stroke spans height-6 rows: rows 1–3 for height 9, rows 1–5 for height 11.
            // A one-pixel diagonal then steps left one column per row down to column 0 on row
            // height-2. A full-width base bar sits on the last row.
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, height - 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + (height - 5), 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + (height - 4), 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 3), 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + (height - 2), 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + (height - 1), 5, 1));
        }
    }

    class OsdCharacter_3 : OsdCharacter
    {
        public OsdCharacter_3()
        {
        }
		
		public OsdCharacter_3(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_3(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 3, 1));
            // Same frame as B, without the left stem. The middle bar starts at x+2 and is 2 wide,
            // so it stops short of the left side. Single pixels at column 0 on row 1 and row
            // height-2 round the ends.
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + (height - 1) / 2, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + (height - 3) / 2 + 2, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + (height - 2), 1, 1));
        }
    }

    class OsdCharacter_4 : OsdCharacter
    {
        public OsdCharacter_4()
        {
        }
		
		public OsdCharacter_4(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_4(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Column Width-2, which is 3, is the full-height stem. The crossbar on row height-3 is
            // drawn in two parts, columns 0–2 and column 4, and the stem fills column 3. With
            // height 9 the crossbar is on row 6.
            rectangles.Add(new System.Drawing.Rectangle(x + (Width - 2), y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x, y + (height - 3), 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + (Width - 1), y + (height - 3), 1, 1));

            // The diagonal steps left two rows at a time. Column 0 then runs from row 5 for
            // height-8 rows, ending just above the crossbar: row 5 only for height 9, rows 5–7 for
            // height 11.
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 1, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 3, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 5, 1, height - 8));
            
        }
    }

    class OsdCharacter_5 : OsdCharacter
    {
        public OsdCharacter_5()
        {
        }
		
		public OsdCharacter_5(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_5(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Full-width top bar. The middle of the digit uses fixed offsets chosen by height
            // below.
            rectangles.Add(new System.Drawing.Rectangle(x, y, Width, 1));

            // Only exactly 9 takes this layout: left stroke on rows 1–2, bar on row 3, right
            // stroke on rows 4–7. Any other height, including values outside 9 and 11 passed
            // through the constructor, uses the 11-row offsets of the else branch.
            if (height == 9)
            {
                rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, 2));
                rectangles.Add(new System.Drawing.Rectangle(x, y + 3, Width - 1, 1));
                rectangles.Add(new System.Drawing.Rectangle(x, y + 4, 1, 1));
                rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 4, 1, 4));
            }
            else
            {
                rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, 3));
                rectangles.Add(new System.Drawing.Rectangle(x, y + 4, Width - 1, 1));
                rectangles.Add(new System.Drawing.Rectangle(x, y + 5, 1, 1));
                rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 5, 1, 5));
            }

            // Bottom bar on the last row, plus a pixel at column 0 one row above it, both placed
            // from height.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 2, 1, 1));
        }
    }

    class OsdCharacter_6 : OsdCharacter
    {
        public OsdCharacter_6()
        {
        }
		
		public OsdCharacter_6(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_6(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Top bar from column 1 to 3, a pixel at column 4 on row 1, and a left stroke from row
            // 1 to row height-2.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, Width - 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, height - 2));

            // The inner bar and the lower right stroke use fixed rows. For 9 these are bar row 4
            // and stroke rows 5–7; for any other height they are bar row 5 and stroke rows 6–9.
            if (height == 9)
            {
                rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 4, 3, 1));
                rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 5, 1, 3));
            }
            else
            {
                rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5, 3, 1));
                rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 6, 1, 4));
            }

            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
        }
    }

    class OsdCharacter_7 : OsdCharacter
    {
        public OsdCharacter_7()
        {
        }
		
		public OsdCharacter_7(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_7(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // The top bar and the diagonal use fixed rows, reaching column 1 at rows 6–8. That
            // fills the last row when height is 9.
            rectangles.Add(new System.Drawing.Rectangle(x, y, 5, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 2, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 4, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 6, 1, 3));

            // Any height above 9 adds column 0 on rows 9–10, which reaches the bottom row only
            // when height is 11.
            if (height > 9)
            {
                rectangles.Add(new System.Drawing.Rectangle(x, y + 9, 1, 2));
            }
        }
    }

    class OsdCharacter_8 : OsdCharacter
    {
        public OsdCharacter_8()
        {
        }
		
		public OsdCharacter_8(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_8(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Same as B but the left side is two strokes instead of a stem. With height 9 the left
            // and right pairs cover rows 1–3 and 5–7 around the middle bar on row 4.
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 1) / 2, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + (height - 3) / 2 + 2, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + (height - 3) / 2 + 2, 1, (height - 3) / 2));
        }
    }

    class OsdCharacter_9 : OsdCharacter
    {
        public OsdCharacter_9()
        {
        }
		
		public OsdCharacter_9(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_9(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Right stroke on column Width-1, which is 4, covering rows 1 to height-2. There is
            // also a pixel at column 0 on row height-2 and a top bar at columns 1–3.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, Width - 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + Width - 1, y + 1, 1, height - 2));

            // For height 9 the inner bar is on row 4 at columns 1–3, with the upper left stroke on
            // rows 1–3. For any other height the bar moves to row 5 and starts at column 0, and
            // the stroke covers rows 1–4.
            if (height == 9)
            {
                rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 4, 3, 1));
                rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, 3));
            }
            else
            {
                rectangles.Add(new System.Drawing.Rectangle(x, y + 5, 3, 1));
                rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, 4));
            }

            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
        }
    }

    /// <summary>
    /// Also the fallback glyph that GetCharacter returns for any unmapped char.
    /// </summary>
    class OsdCharacter_Asterisk : OsdCharacter
    {
        public OsdCharacter_Asterisk()
        {
        }
		
		public OsdCharacter_Asterisk(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Asterisk(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Five single pixels form an X in columns 0–2, rows 1–3, whatever the height.
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 1));
        }
    }

    class OsdCharacter_Dot : OsdCharacter
    {
        public OsdCharacter_Dot()
        {
        }
		
		public OsdCharacter_Dot(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Dot(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // One pixel on the bottom row.
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 1, 1, 1));
        }
        
        /// <summary>
        /// With a width of 1 the next glyph can start right after the dot, if the caller advances
        /// by Width.
        /// </summary>
        public override int Width
        {
        	get { return 1; }
        }
    }

    class OsdCharacter_Comma : OsdCharacter
    {
        public OsdCharacter_Comma()
        {
        }
		
		public OsdCharacter_Comma(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Comma(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // The second pixel is at y + height, one row below the glyph's last row, so the
            // comma's tail drops below the baseline.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height, 1, 1));
        }

        /// <summary>
        /// A width of 2 covers the two columns the comma uses.
        /// </summary>
        public override int Width
        {
            get { return 2; }
        }
    }

    class OsdCharacter_Underscore : OsdCharacter
    {
        public OsdCharacter_Underscore()
        {
        }
		
		public OsdCharacter_Underscore(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Underscore(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Full-width bar on the last row.
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 1, 5, 1));
        }
    }

    class OsdCharacter_Minus : OsdCharacter
    {
        public OsdCharacter_Minus()
        {
        }
		
		public OsdCharacter_Minus(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Minus(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // The row is height/2: row 4 for height 9, row 5 for height 11.
            rectangles.Add(new System.Drawing.Rectangle(x, y + height / 2, 5, 1));
        }
    }

    class OsdCharacter_Plus : OsdCharacter
    {
        public OsdCharacter_Plus()
        {
        }
		
		public OsdCharacter_Plus(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Plus(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Both arms are height/2-2 rows long. For height 9 the upper arm covers rows 2–3, the
            // bar is row 4 and the lower arm covers rows 5–6. For height 11 the rows are 2–4, 5
            // and 6–8.
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 2, 1, height / 2 - 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height / 2, 5, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + height / 2 + 1, 1, height / 2 - 2));
        }
    }

    class OsdCharacter_Equals : OsdCharacter
    {
        public OsdCharacter_Equals()
        {
        }
		
		public OsdCharacter_Equals(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Equals(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Two full-width bars one row apart around height/2: rows 3 and 5 for height 9, rows 4
            // and 6 for height 11.
            rectangles.Add(new System.Drawing.Rectangle(x, y + height / 2 - 1, 5, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height / 2 + 1, 5, 1));
        }
    }

    class OsdCharacter_Lrp : OsdCharacter
    {
        public OsdCharacter_Lrp()
        {
        }
		
		public OsdCharacter_Lrp(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Lrp(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Column 1 spans rows 1 to height-2, with pixels at column 2 on the first and last
            // rows to curve the ends.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + height - 1, 1, 1));
        }

        /// <summary>
        /// Returns the same 5 as the base class, although the shape uses only columns 1–2.
        /// </summary>
        public override int Width
        {
            get { return 5; }
        }
    }

    class OsdCharacter_Rrp : OsdCharacter
    {
        public OsdCharacter_Rrp()
        {
        }
		
		public OsdCharacter_Rrp(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Rrp(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Mirror of the left parenthesis: the stroke sits on column 2 and the end pixels on
            // column 1.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 1, 1));
        }

        public override int Width
        {
            get { return 5; }
        }
    }

    class OsdCharacter_Lsp : OsdCharacter
    {
        public OsdCharacter_Lsp()
        {
        }
		
		public OsdCharacter_Lsp(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Lsp(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Two-wide top and bottom bars joined by column 0 between them.
            rectangles.Add(new System.Drawing.Rectangle(x, y, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 1, 2, 1));
        }

        public override int Width
        {
            get { return 5; }
        }
    }

    class OsdCharacter_Rsp : OsdCharacter
    {
        public OsdCharacter_Rsp()
        {
        }
		
		public OsdCharacter_Rsp(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Rsp(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Mirror of the left bracket: the bars are the same and the stroke moves to column 1.
            rectangles.Add(new System.Drawing.Rectangle(x, y, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 1, 2, 1));
        }

        public override int Width
        {
            get { return 5; }
        }
    }

    class OsdCharacter_Lap : OsdCharacter
    {
        public OsdCharacter_Lap()
        {
        }
		
		public OsdCharacter_Lap(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Lap(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Fixed rows 2–8 whatever the height. The point is at column 1 on row 5, and both arms
            // run diagonally out to column 4.
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 4, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 6, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 7, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 8, 1, 1));
        }

        public override int Width
        {
            get { return 5; }
        }
    }

    class OsdCharacter_Rap : OsdCharacter
    {
        public OsdCharacter_Rap()
        {
        }
		
		public OsdCharacter_Rap(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Rap(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Mirror of '<' on the same fixed rows 2–8, with the point at column 3 on row 5.
            // Pixels are added in pairs symmetric about that row.
            rectangles.Add(new System.Drawing.Rectangle(x, y + 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 8, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 7, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 4, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 6, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 5, 1, 1));
        }

        public override int Width
        {
            get { return 5; }
        }
    }

    /// <summary>
    /// This class is not reached from GetCharacter, which has no case for '{'.
    /// </summary>
    class OsdCharacter_Lcp : OsdCharacter
    {
        public OsdCharacter_Lcp()
        {
        }
		
		public OsdCharacter_Lcp(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Lcp(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // With height 9, (height-3)/2 = 3 gives column 2 on rows 1–3 and the point at column 1
            // on row 4. The lower stroke covers rows 5–7, and the end pixels at column 3 are on
            // rows 0 and 8.
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 1, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 1 + (height - 3) / 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 2 + (height - 3) / 2, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + height - 1, 1, 1));
        }
    }

    class OsdCharacter_Rcp : OsdCharacter
    {
        public OsdCharacter_Rcp()
        {
        }
		
		public OsdCharacter_Rcp(int x, int y)
		: base (x, y)
		{
		}
		
		public OsdCharacter_Rcp(int x, int y, int height)
		: base (x, y, height)
		{
		}

        protected override void CreateRectangles()
        {
            // Mirror of the left brace on the same rows, with the point at column 3 and the end
            // pixels at column 1.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 1, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 1 + (height - 3) / 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 2 + (height - 3) / 2, 1, (height - 3) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 1, 1));
        }
    }
}
