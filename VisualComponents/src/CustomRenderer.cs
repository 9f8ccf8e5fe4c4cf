/*
 * Custom Windows Forms renderers for menus, tool strips and status strips, with a shared colour
 * palette and a rounded-outline helper. Each nested class overrides paint hooks that the framework
 * calls while painting a strip. Most hooks let the base renderer paint first. They then paint
 * gradients, lines and DrawRoundedRectangle outlines over the result. Colours come from the static
 * fields of CustomRenderer, and corner size from its shared diameter field. Several hooks also
 * draw straight onto an open drop-down window through CreateGraphics, outside that window's own
 * paint pass, and most wrap their drawing in a try with an empty catch, so a failure leaves the
 * item partly painted instead of propagating.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VisualComponents
{
	/// <summary>
	/// Holds the palette, the corner size and the outline helper shared by every nested renderer.
	/// Inside this class the simple name ToolStripRenderer means the nested class declared below,
	/// not the Windows Forms type. So MenuStripRenderer, StatusStripRenderer and
	/// ToolStripRendererSolidBackground derive from that professional-style renderer and inherit
	/// its button and split-button painting.
	/// </summary>
	public class CustomRenderer
	{
		/// <summary>
		/// Every colour here is ARGB with an alpha of 210 to 214 out of 255, so fills and outlines
		/// let what is already drawn show through slightly. Most names pair a light and a darker
		/// end that are used as the two stops of a gradient.
		/// </summary>
		private static readonly Color ColorHorBG_GrayBlue = Color.FromArgb(210, 233, 236, 250);

		private static readonly Color ColorHorBG_White = Color.FromArgb(210, 244, 247, 252);

		private static readonly Color ColorSubmenuBG = Color.FromArgb(210, 240, 240, 240);

		private static readonly Color ColorImageMarginBlue = Color.FromArgb(210, 212, 216, 230);

		private static readonly Color ColorImageMarginWhite = Color.FromArgb(210, 244, 247, 252);

		private static readonly Color ColorImageMarginLine = Color.FromArgb(210, 160, 160, 180);

		private static readonly Color ColorSelectedBG_Header_Blue = Color.FromArgb(210, 146, 202, 230);

		private static readonly Color ColorSelectedBG_White = Color.FromArgb(210, 242, 244, 246);

		private static readonly Color ColorSelectedBG_Blue = Color.FromArgb(214, 171, 227, 255);

		private static readonly Color ColorSelectedBG_Border = Color.FromArgb(210, 150, 217, 249);

		private static readonly Color ColorSelectedBG_Drop_Blue = Color.FromArgb(210, 139, 195, 225);

		private static readonly Color ColorSelectedBG_Drop_Border = Color.FromArgb(210, 48, 127, 177);

		private static readonly Color ColorMenuBorder = Color.FromArgb(210, 160, 160, 160);

		private static readonly Color ColorCheckBG = Color.FromArgb(210, 206, 237, 250);

		private static readonly Color ColorVerBG_GrayBlue = Color.FromArgb(210, 196, 203, 219);

		private static readonly Color ColorVerBG_White = Color.FromArgb(210, 250, 250, 253);

		private static readonly Color ColorVerBG_Shadow = Color.FromArgb(210, 181, 190, 206);

		private static readonly Color ColorToolstripBtnGrad_Blue = Color.FromArgb(210, 129, 192, 224);

		private static readonly Color ColorToolstripBtnGrad_White = Color.FromArgb(210, 237, 248, 253);

		/// <summary>
		/// The only public colour. Inside this class it is the outline colour for selected and
		/// pressed buttons and for most selected drop-down items.
		/// </summary>
		public static readonly Color ColorToolstripBtn_Border = Color.FromArgb(213, 144, 177, 217);

		private static readonly Color ColorToolstripBtnGrad_Blue_Pressed = Color.FromArgb(210, 124, 177, 204);

		private static readonly Color ColorToolstripBtnGrad_White_Pressed = Color.FromArgb(210, 228, 245, 252);

		/// <summary>
		/// Side of the square box each corner arc is drawn in. With 4 the corners bend over 2
		/// pixels, because straight edges start diameter/2 in from each corner. Every
		/// DrawRoundedRectangle call in this class passes this value.
		/// </summary>
		private static readonly int diameter = 4;

		/// <summary>
		/// Renderer for menu strips and their drop-downs. It forces black text, paints the image
		/// margin and separators itself, and picks a highlight per item state.
		/// </summary>
		public class MenuStripRenderer : ToolStripRenderer
		{
			protected override void InitializeItem(ToolStripItem item)
			{
				// Runs as each item is attached, overwriting whatever ForeColor the item had at
				// that point.
				base.InitializeItem(item);
				item.ForeColor = Color.Black;
			}

			protected override void Initialize(ToolStrip toolStrip)
			{
				// Same for the strip itself, after the base has initialised it.
				base.Initialize(toolStrip);
				toolStrip.ForeColor = Color.Black;
			}

			/// <summary>
			/// Paints the left icon column of a drop-down and, in the same call, the whole
			/// drop-down's background and border. The order matters. The solid submenu fill covers
			/// the full strip first, and the margin gradient goes over it. The divider pair comes
			/// next, and the border goes last so nothing paints over it.
			/// </summary>
			protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
			{
				try
				{
					base.OnRenderImageMargin(e);
					using (LinearGradientBrush brush = new LinearGradientBrush(e.AffectedBounds, CustomRenderer.ColorImageMarginWhite, CustomRenderer.ColorImageMarginBlue, LinearGradientMode.Horizontal))
					{
						using (SolidBrush sbrDivider = new SolidBrush(CustomRenderer.ColorImageMarginLine))
						{
							// The divider sits at x equal to the margin width, starting 2 pixels
							// down, and the white line one column to its right gives a two-tone
							// edge. For a margin 25 wide, gray is at x 25 and white at x 26.
							Rectangle rectDivider = new Rectangle(e.AffectedBounds.Width, 2, 1, e.AffectedBounds.Height);
							Rectangle rectWhite = new Rectangle(e.AffectedBounds.Width + 1, 2, 1, e.AffectedBounds.Height);
							using (SolidBrush brushColor = new SolidBrush(CustomRenderer.ColorSubmenuBG))
							using (Pen pen = new Pen(CustomRenderer.ColorMenuBorder))
							{
								Rectangle rect = new Rectangle(0, 0, e.ToolStrip.Width, e.ToolStrip.Height);
								// DrawRectangle adds a pixel to width and height. For a 150x200
								// strip the outline spans x 0 to 149 and y 1 to 199, leaving row 0
								// outside it.
								Rectangle borderRect = new Rectangle(0, 1, e.ToolStrip.Width - 1, e.ToolStrip.Height - 2);
								e.Graphics.FillRectangle(brushColor, rect);
								e.Graphics.FillRectangle(brush, e.AffectedBounds);
								e.Graphics.FillRectangle(sbrDivider, rectDivider);
								e.Graphics.FillRectangle(Brushes.White, rectWhite);
								e.Graphics.DrawRectangle(pen, borderRect);
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
			{
				base.OnRenderItemCheck(e);
			}

			protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
			{
				try
				{
					base.OnRenderSeparator(e);
					using (SolidBrush sbrGray = new SolidBrush(CustomRenderer.ColorImageMarginLine))
					{
						// A gray line over a white line at rows 3 and 4, both from x 32 to the
						// item's right edge. For a 180-wide separator each line is 148 pixels
						// long. They are drawn over whatever the base separator painted.
						Rectangle rect = new Rectangle(32, 3, e.Item.Width - 32, 1);
						Rectangle rectWhite = new Rectangle(32, 4, e.Item.Width - 32, 1);
						e.Graphics.FillRectangle(sbrGray, rect);
						e.Graphics.FillRectangle(Brushes.White, rectWhite);
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
			{
				try
				{
					// Set before calling base, because the base paints the arrow in e.ArrowColor.
					e.ArrowColor = Color.Black;
					base.OnRenderArrow(e);
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Chooses one of four highlights: an open top-level item, a hovered top-level item, a
			/// hovered enabled drop-down item or a hovered disabled drop-down item. Any other state
			/// gets no fill, since base is never called. Afterwards it redraws the border of the
			/// open drop-down tree.
			/// </summary>
			protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					// DrawRoundedRectangle sets SmoothingMode back to Default when it returns, so
					// HighQuality only holds for the fill before the first outline.
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
					e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
					// offset is 0, so every 2 * offset term drops out and the boxes below depend
					// only on item size.
					int offset = 0;
					if (e.Item.Enabled)
					{
						// The direct cast throws for an item that is not a ToolStripMenuItem, and
						// the outer catch swallows it, so such an item gets no highlight and no
						// drop-down border. This branch is a top-level item whose menu is open; a
						// 60x24 item gets the fill (0, 0, 59, 21).
						if (((ToolStripMenuItem)e.Item).DropDown.Visible && !e.Item.IsOnDropDown)
						{
							Rectangle rect = new Rectangle(offset, offset, e.Item.Width - 1 - 2 * offset, e.Item.Height - 3 - 2 * offset);
							using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.White, CustomRenderer.ColorSelectedBG_Drop_Blue, LinearGradientMode.Vertical))
							{
								e.Graphics.FillRectangle(brush, rect);
								CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorSelectedBG_Drop_Border);
								e.Item.ForeColor = Color.Black;
							}
						}
						else if (!e.Item.IsOnDropDown && e.Item.Selected)
						{
							// Hovered top-level item with its menu closed. A 60x24 item gets (0,
							// 0, 59, 22), one pixel taller than the open-menu box above, blended
							// toward the header blue.
							Rectangle rect = new Rectangle(offset, offset, e.Item.Width - 1 - 2 * offset, e.Item.Height - 1 - 2 * offset - 1);
							using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorSelectedBG_White, CustomRenderer.ColorSelectedBG_Header_Blue, LinearGradientMode.Vertical))
							{
								e.Graphics.FillRectangle(brush, rect);
								CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorSelectedBG_Drop_Border);
								e.Item.ForeColor = Color.Black;
							}
						}
						else if (e.Item.IsOnDropDown && e.Item.Selected)
						{
							// Hovered item inside a drop-down, inset 2 on the left. A 200x22 item
							// gets (2, 0, 196, 21), and its outline runs from x 2 to x 198.
							Rectangle rect = new Rectangle(offset + 2, offset, e.Item.Width - 1 - 2 * offset - 3, e.Item.Height - 1 - 2 * offset);
							using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorSelectedBG_White, CustomRenderer.ColorSelectedBG_Blue, LinearGradientMode.Vertical))
							{
								e.Graphics.FillRectangle(brush, rect);
								CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
								e.Item.ForeColor = Color.Black;
							}
						}
					}
					else if (e.Item.IsOnDropDown && e.Item.Selected)
					{
						// A disabled drop-down item can still be selected. It gets the same box
						// with a white-to-light-gray fill and a dark-gray outline.
						Rectangle rect = new Rectangle(offset + 2, offset, e.Item.Width - 1 - 2 * offset - 3, e.Item.Height - 1 - 2 * offset);
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorSelectedBG_White, Color.LightGray, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, Color.DarkGray);
							e.Item.ForeColor = Color.Black;
						}
					}
					// Walks up OwnerItem until it reaches an item not on a drop-down or one with
					// no owner. It then redraws the border of that item's drop-down while it is
					// visible. Drawing goes through CreateGraphics on the drop-down window, so it
					// happens outside that window's paint pass.
					try
					{
						ToolStripDropDown toolStrip = ((ToolStripMenuItem)e.Item).DropDown;
						ToolStripItem tsi = e.Item;
						while (tsi.IsOnDropDown)
						{
							// A drop-down item with no owner stops the walk. The cast below then
							// needs that item to be a ToolStripMenuItem, or the inner catch ends
							// this step.
							if (tsi.OwnerItem == null)
							{
								break;
							}
							tsi = tsi.OwnerItem;
						}
						toolStrip = ((ToolStripMenuItem)tsi).DropDown;
						if (toolStrip.Visible)
						{
							using (Graphics g = toolStrip.CreateGraphics())
							using (Pen backPen = new Pen(toolStrip.BackColor))
							{
								Rectangle clientRect = toolStrip.ClientRectangle;
								// Gray top line first. The back-colour line just below covers the
								// top edge of the outline OnRenderImageMargin draws at row 1. Then
								// gray lines go down the right column (Right - 1) and the left
								// column.
								g.DrawLine(Pens.Gray, clientRect.Left, clientRect.Top, clientRect.Right, clientRect.Top);
								g.DrawLine(backPen, clientRect.Left, clientRect.Top + 1, clientRect.Right, clientRect.Top + 1);
								g.DrawLine(Pens.Gray, clientRect.Right - 1, clientRect.Top, clientRect.Right - 1, clientRect.Bottom);
								g.DrawLine(Pens.Gray, clientRect.Left, clientRect.Top, clientRect.Left, clientRect.Bottom);
							}
						}
					}
					catch (Exception)
					{
					}
				}
				catch (Exception)
				{
				}
				// These resets sit outside both try blocks, so they run even when drawing failed,
				// leaving the Graphics at default quality for the next hook.
				e.Graphics.SmoothingMode = SmoothingMode.Default;
				e.Graphics.CompositingQuality = CompositingQuality.Default;
			}

			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBackground(e);
				// Top-to-bottom gradient from the system's lightest control colour to the strip's
				// BackColor, painted over what the base drew.
				using (LinearGradientBrush brush = new LinearGradientBrush(e.ToolStrip.ClientRectangle, SystemColors.ControlLightLight, e.ToolStrip.BackColor, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
				}
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBorder(e);
				// Drop-downs get their border in OnRenderImageMargin, so only the main strip is
				// outlined here. It gets a window-coloured rectangle ending at Height - 2, then a
				// dark line on the last row. For a 24-high strip the rectangle covers rows 0 to 22
				// and the dark line is row 23.
				if (!e.ToolStrip.IsDropDown)
				{
					e.Graphics.DrawRectangle(SystemPens.Window, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 2);
					e.Graphics.DrawLine(SystemPens.ControlDark, 0, e.ToolStrip.Height - 1, e.ToolStrip.Width, e.ToolStrip.Height - 1);
				}
			}
		}

		/// <summary>
		/// System-style renderer that draws gradient highlights with rounded outlines on buttons,
		/// split buttons, drop-down buttons and selected drop-down items.
		/// </summary>
		public class ToolStripSysRenderer : ToolStripSystemRenderer
		{
			/// <summary>
			/// Inset applied to every highlight box in this class; the worked sizes in the comments
			/// below use its value of 1.
			/// </summary>
			private int pos = 1;

			protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					// The cast throws for anything but a ToolStripSplitButton, and the catch then
					// leaves the item unpainted. Each state draws two boxes, one over the button
					// part and one over the arrow part. Pressed is drawn after selected, so it
					// covers it when both hold.
					ToolStripSplitButton btn = (ToolStripSplitButton)e.Item;
					if (e.Item.Selected)
					{
						// The fill is (2, 2, ButtonBounds.Width - 1, ButtonBounds.Height - 3), and
						// its outline is drawn one pixel up and left so it frames the fill. A
						// 32x22 button part gives the fill (2, 2, 31, 19) and an outline from (1,
						// 1) to (32, 20).
						Rectangle rect = new Rectangle(1 + pos, 1 + pos, btn.ButtonBounds.Width - pos, btn.ButtonBounds.Height - 1 - 2 * pos);
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorToolstripBtnGrad_White, CustomRenderer.ColorToolstripBtnGrad_Blue, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left - 1, rect.Top - 1, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							// The arrow part starts one pixel inside DropDownButtonBounds, is 2
							// narrower, and reuses the same vertical brush. Both boxes start at
							// row 2.
							rect = new Rectangle(btn.DropDownButtonBounds.Left + 1, 1 + pos, btn.DropDownButtonBounds.Width - 2 * pos, btn.DropDownButtonBounds.Height - 1 - 2 * pos);
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left - 1, rect.Top - 1, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					if (e.Item.Pressed)
					{
						Rectangle rectPressed = new Rectangle(1 + pos, 1 + pos, btn.ButtonBounds.Width - pos, btn.ButtonBounds.Height - 1 - 2 * pos);
						using (LinearGradientBrush brushPressed = new LinearGradientBrush(rectPressed, CustomRenderer.ColorToolstripBtnGrad_White_Pressed, CustomRenderer.ColorToolstripBtnGrad_Blue_Pressed, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brushPressed, rectPressed);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left - 1, rectPressed.Top - 1, rectPressed.Width, rectPressed.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							// The second outline moves only the top-left corner in by one pixel;
							// its right and bottom edges land on the same pixels as the first.
							// Only the top and left edges get thicker.
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left, rectPressed.Top, rectPressed.Width - 1, rectPressed.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							rectPressed = new Rectangle(btn.DropDownButtonBounds.Left + 1, 1 + pos, btn.DropDownButtonBounds.Width - 2 * pos, btn.DropDownButtonBounds.Height - 1 - 2 * pos);
							e.Graphics.FillRectangle(brushPressed, rectPressed);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left - 1, rectPressed.Top - 1, rectPressed.Width, rectPressed.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left, rectPressed.Top, rectPressed.Width - 1, rectPressed.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					// Not reset afterwards. DrawArrow routes through OnRenderArrow, so a black,
					// downward arrow is painted in the arrow part over the highlight just drawn.
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
					DrawArrow(new ToolStripArrowRenderEventArgs(e.Graphics, e.Item, btn.DropDownButtonBounds, Color.Black, ArrowDirection.Down));
					// While the split button's menu is open, a gray line is drawn straight onto
					// the drop-down's top row through its own Graphics.
					if (btn.DropDown.Visible)
					{
						using (Graphics g = btn.DropDown.CreateGraphics())
						{
							Rectangle clientRect = btn.DropDown.ClientRectangle;
							g.DrawLine(Pens.Gray, clientRect.Left, clientRect.Top, clientRect.Right, clientRect.Top);
						}
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					// Only selected items on a drop-down get anything here. Top-level and
					// unselected items get no background from this hook, since base is not called.
					if (e.Item.IsOnDropDown && e.Item.Selected)
					{
						// With pos 1 this is (2, 0, Width - 4, Height - 1). The outline after the
						// if is drawn for disabled items as well, which get no fill.
						Rectangle rect = new Rectangle(1 + pos, pos - 1, e.Item.Width - 2 - 2 * pos, e.Item.Height - 2 * pos + 1);
						if (e.Item.Enabled)
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorToolstripBtnGrad_White, CustomRenderer.ColorToolstripBtnGrad_Blue, LinearGradientMode.Vertical))
							{
								e.Graphics.FillRectangle(brush, rect);
								if (e.Item.Pressed)
								{
									// Pressed adds an outline shifted one right and one up that
									// shares the right and bottom edges with the main outline.
									CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left + 1, rect.Top - 1, rect.Width - 1, rect.Height + 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
								}
							}
						}
						CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					// The cast to ToolStripButton throws for other item types, and the catch
					// absorbs it, so those items get no highlight. Checked buttons get the same
					// highlight as hovered ones. A 24x22 button gets (1, 0, 21, 21), whose outline
					// reaches x 22 and y 21.
					if (e.Item.Selected || ((ToolStripButton)e.Item).Checked)
					{
						Rectangle rect = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height - 2 * pos + 1);
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorToolstripBtnGrad_White, CustomRenderer.ColorToolstripBtnGrad_Blue, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					// Drawn after the selected state so it replaces it. The second outline steps
					// in one pixel at the top and left and shares the right and bottom edges.
					if (e.Item.Pressed)
					{
						Rectangle rectPress = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height + 1 - 2 * pos);
						using (LinearGradientBrush brushPress = new LinearGradientBrush(rectPress, CustomRenderer.ColorToolstripBtnGrad_White_Pressed, CustomRenderer.ColorToolstripBtnGrad_Blue_Pressed, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brushPress, rectPress);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left, rectPress.Top, rectPress.Width, rectPress.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left + 1, rectPress.Top + 1, rectPress.Width - 1, rectPress.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					// Same layout as OnRenderButtonBackground, but the type pattern does not
					// throw. Checked counts only when the item is a ToolStripButton; otherwise
					// Selected alone decides.
					if (e.Item.Selected || (e.Item is ToolStripButton button && button.Checked))
					{
						Rectangle rect = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height - 2 * pos + 1);
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorToolstripBtnGrad_White, CustomRenderer.ColorToolstripBtnGrad_Blue, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					if (e.Item.Pressed)
					{
						Rectangle rectPress = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height + 1 - 2 * pos);
						using (LinearGradientBrush brushPress = new LinearGradientBrush(rectPress, CustomRenderer.ColorToolstripBtnGrad_White_Pressed, CustomRenderer.ColorToolstripBtnGrad_Blue_Pressed, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brushPress, rectPress);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left, rectPress.Top, rectPress.Width, rectPress.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left + 1, rectPress.Top + 1, rectPress.Width - 1, rectPress.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBorder(e);
				// Window-coloured outline ending at Height - 2. A 2-pixel pen in the strip's back
				// colour then runs along the bottom from x 1 to Width - 2, over the bottom edges
				// drawn before it.
				e.Graphics.DrawRectangle(SystemPens.Window, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 2);
				using (Pen bottomPen = new Pen(e.ToolStrip.BackColor, 2f))
				{
					e.Graphics.DrawLine(bottomPen, 1, e.ToolStrip.Height - 1, e.ToolStrip.Width - 2, e.ToolStrip.Height - 1);
				}
			}

			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBackground(e);
				// White fades to the strip's BackColor from top to bottom, over the base
				// background.
				using (LinearGradientBrush brush = new LinearGradientBrush(e.ToolStrip.ClientRectangle, Color.White, e.ToolStrip.BackColor, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
				}
			}
		}

		/// <summary>
		/// Flat-colour variant of ToolStripSysRenderer that keeps all of its item highlights.
		/// </summary>
		public class ToolStripSysSolidRenderer : ToolStripSysRenderer
		{
			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				// The base paints its gradient first, and this fill then covers the whole client
				// area, so only plain BackColor shows.
				base.OnRenderToolStripBackground(e);
				using (SolidBrush brush = new SolidBrush(e.ToolStrip.BackColor))
				{
					e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
				}
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBorder(e);
				using (Pen pen = new Pen(e.ToolStrip.BackColor))
				{
					// After the base outline and bottom line, a one-pixel ring in BackColor goes
					// over the outer edge of the strip.
					e.Graphics.DrawRectangle(pen, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
				}
			}
		}

		/// <summary>
		/// Professional-style renderer. Its button, drop-down button and split-button highlights
		/// match ToolStripSysRenderer. Drop-down menu items differ: they use the menu highlight
		/// colours and a gray look when disabled.
		/// </summary>
		public class ToolStripRenderer : ToolStripProfessionalRenderer
		{
			private int pos = 1;

			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBackground(e);
			}

			/// <summary>
			/// Draws exactly as ToolStripSysRenderer.OnRenderSplitButtonBackground does, with the
			/// same box sizes, order and arrow handling.
			/// </summary>
			protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					ToolStripSplitButton btn = (ToolStripSplitButton)e.Item;
					if (e.Item.Selected)
					{
						Rectangle rect = new Rectangle(1 + pos, 1 + pos, btn.ButtonBounds.Width - pos, btn.ButtonBounds.Height - 1 - 2 * pos);
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorToolstripBtnGrad_White, CustomRenderer.ColorToolstripBtnGrad_Blue, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left - 1, rect.Top - 1, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							rect = new Rectangle(btn.DropDownButtonBounds.Left + 1, 1 + pos, btn.DropDownButtonBounds.Width - 2 * pos, btn.DropDownButtonBounds.Height - 1 - 2 * pos);
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left - 1, rect.Top - 1, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					if (e.Item.Pressed)
					{
						Rectangle rectPressed = new Rectangle(1 + pos, 1 + pos, btn.ButtonBounds.Width - pos, btn.ButtonBounds.Height - 1 - 2 * pos);
						using (LinearGradientBrush brushPressed = new LinearGradientBrush(rectPressed, CustomRenderer.ColorToolstripBtnGrad_White_Pressed, CustomRenderer.ColorToolstripBtnGrad_Blue_Pressed, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brushPressed, rectPressed);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left - 1, rectPressed.Top - 1, rectPressed.Width, rectPressed.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left, rectPressed.Top, rectPressed.Width - 1, rectPressed.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							rectPressed = new Rectangle(btn.DropDownButtonBounds.Left + 1, 1 + pos, btn.DropDownButtonBounds.Width - 2 * pos, btn.DropDownButtonBounds.Height - 1 - 2 * pos);
							e.Graphics.FillRectangle(brushPressed, rectPressed);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left - 1, rectPressed.Top - 1, rectPressed.Width, rectPressed.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPressed.Left, rectPressed.Top, rectPressed.Width - 1, rectPressed.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
					DrawArrow(new ToolStripArrowRenderEventArgs(e.Graphics, e.Item, btn.DropDownButtonBounds, Color.Black, ArrowDirection.Down));
					if (btn.DropDown.Visible)
					{
						using (Graphics g = btn.DropDown.CreateGraphics())
						{
							Rectangle clientRect = btn.DropDown.ClientRectangle;
							g.DrawLine(Pens.Gray, clientRect.Left, clientRect.Top, clientRect.Right, clientRect.Top);
						}
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					if (e.Item.IsOnDropDown && e.Item.Selected)
					{
						// With pos 1 this is (2, 0, Width - 4, Height - 1). Enabled items get the
						// menu highlight blue and the standard border colour. Disabled items get a
						// white-to-light-gray fill and a light-gray outline. In both cases pressed
						// adds a border-coloured outline sharing the right and bottom edges.
						Rectangle rect = new Rectangle(1 + pos, pos - 1, e.Item.Width - 2 - 2 * pos, e.Item.Height - 2 * pos + 1);
						if (e.Item.Enabled)
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorSelectedBG_White, CustomRenderer.ColorSelectedBG_Blue, LinearGradientMode.Vertical))
							{
								e.Graphics.FillRectangle(brush, rect);
								if (e.Item.Pressed)
								{
									CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left + 1, rect.Top - 1, rect.Width - 1, rect.Height + 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
								}
							}
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
						else
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.White, Color.LightGray, LinearGradientMode.Vertical))
							{
								e.Graphics.FillRectangle(brush, rect);
								if (e.Item.Pressed)
								{
									CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left + 1, rect.Top - 1, rect.Width - 1, rect.Height + 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
								}
							}
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, Color.LightGray);
						}
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					// Same boxes and order as the ToolStripSysRenderer version. Selected or
					// checked is drawn first and pressed goes over it, and the cast likewise ends
					// the method for non-button items.
					if (e.Item.Selected || ((ToolStripButton)e.Item).Checked)
					{
						Rectangle rect = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height - 2 * pos + 1);
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorToolstripBtnGrad_White, CustomRenderer.ColorToolstripBtnGrad_Blue, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					if (e.Item.Pressed)
					{
						Rectangle rectPress = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height + 1 - 2 * pos);
						using (LinearGradientBrush brushPress = new LinearGradientBrush(rectPress, CustomRenderer.ColorToolstripBtnGrad_White_Pressed, CustomRenderer.ColorToolstripBtnGrad_Blue_Pressed, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brushPress, rectPress);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left, rectPress.Top, rectPress.Width, rectPress.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left + 1, rectPress.Top + 1, rectPress.Width - 1, rectPress.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
				}
				catch (Exception)
				{
				}
			}

			protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
			{
				try
				{
					// Same as the ToolStripSysRenderer version: Checked only counts for a
					// ToolStripButton, and pressed paints over the selected box.
					if (e.Item.Selected || (e.Item is ToolStripButton button && button.Checked))
					{
						Rectangle rect = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height - 2 * pos + 1);
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, CustomRenderer.ColorToolstripBtnGrad_White, CustomRenderer.ColorToolstripBtnGrad_Blue, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brush, rect);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rect.Left, rect.Top, rect.Width, rect.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
					if (e.Item.Pressed)
					{
						Rectangle rectPress = new Rectangle(pos, pos - 1, e.Item.Width - 1 - 2 * pos, e.Item.Height + 1 - 2 * pos);
						using (LinearGradientBrush brushPress = new LinearGradientBrush(rectPress, CustomRenderer.ColorToolstripBtnGrad_White_Pressed, CustomRenderer.ColorToolstripBtnGrad_Blue_Pressed, LinearGradientMode.Vertical))
						{
							e.Graphics.FillRectangle(brushPress, rectPress);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left, rectPress.Top, rectPress.Width, rectPress.Height, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
							CustomRenderer.DrawRoundedRectangle(e.Graphics, rectPress.Left + 1, rectPress.Top + 1, rectPress.Width - 1, rectPress.Height - 1, CustomRenderer.diameter, CustomRenderer.ColorToolstripBtn_Border);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Inherits the nested ToolStripRenderer, so its items use those highlights; only the strip
		/// background and border change.
		/// </summary>
		public class StatusStripRenderer : ToolStripRenderer
		{
			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBackground(e);
				using (LinearGradientBrush brush = new LinearGradientBrush(e.ToolStrip.ClientRectangle, SystemColors.ControlLightLight, e.ToolStrip.BackColor, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
				}
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBorder(e);
				// After the base border, a dark line across row 0, the full strip width.
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, e.ToolStrip.Width, 0);
			}
		}

		public class StatusStripSystemRenderer : ToolStripSystemRenderer
		{
			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				base.OnRenderToolStripBackground(e);
				using (LinearGradientBrush brush = new LinearGradientBrush(e.ToolStrip.ClientRectangle, SystemColors.ControlLightLight, e.ToolStrip.BackColor, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
				}
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				// The base border is not called, so only these two lines show. One is a
				// window-coloured rectangle from row 1 to row Height - 1; the other is a dark line
				// on row 0.
				e.Graphics.DrawRectangle(SystemPens.Window, 0, 1, e.ToolStrip.Width, e.ToolStrip.Height - 2);
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, e.ToolStrip.Width, 0);
			}
		}

		public class ToolStripRendererSolidBackground : ToolStripRenderer
		{
			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				try
				{
					base.OnRenderToolStripBackground(e);
					using (SolidBrush brush = new SolidBrush(e.ToolStrip.BackColor))
					{
						// Fills only e.AffectedBounds with plain BackColor, over the professional
						// background the base drew there.
						e.Graphics.FillRectangle(brush, e.AffectedBounds);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Outlines a rectangle with quarter-circle corners: four 90-degree arcs in diameter-sized
		/// boxes, joined by four straight edges that start diameter/2 in from each corner. The
		/// edges sit at x, x + width, y and y + height, so like DrawRectangle the outline covers
		/// width + 1 by height + 1 pixels. With (0, 0, 59, 21) and diameter 4, the top edge runs
		/// from x 2 to 57 at y 0. The corner boxes sit at (0, 0), (55, 0), (55, 17) and (0, 17).
		/// </summary>
		public static void DrawRoundedRectangle(Graphics graphics, int xAxis, int yAxis, int width, int height, int diameter, Color color)
		{
			try
			{
				using (Pen pen = new Pen(color))
				{
					graphics.SmoothingMode = SmoothingMode.AntiAlias;
					graphics.CompositingQuality = CompositingQuality.HighQuality;
					RectangleF rectangle = new RectangleF((float)xAxis, (float)yAxis, (float)width, (float)height);
					RectangleF arc = new RectangleF(rectangle.Location, new SizeF((float)diameter, (float)diameter));
					// GDI+ angles run clockwise from the positive x-axis, so 180 to 270 is the
					// top-left corner. Each later arc moves the same box to the next corner
					// clockwise by changing only X or Y.
					graphics.DrawArc(pen, arc, 180f, 90f);
					graphics.DrawLine(pen, (float)xAxis + (float)diameter / 2f, (float)yAxis, (float)xAxis + (float)width - (float)diameter / 2f, (float)yAxis);
					arc.X = rectangle.Right - (float)diameter;
					graphics.DrawArc(pen, arc, 270f, 90f);
					graphics.DrawLine(pen, (float)(xAxis + width), (float)yAxis + (float)diameter / 2f, (float)(xAxis + width), (float)yAxis + (float)height - (float)diameter / 2f);
					arc.Y = rectangle.Bottom - (float)diameter;
					graphics.DrawArc(pen, arc, 0f, 90f);
					graphics.DrawLine(pen, (float)xAxis + (float)diameter / 2f, (float)(yAxis + height), (float)xAxis + (float)width - (float)diameter / 2f, (float)(yAxis + height));
					arc.X = rectangle.Left;
					graphics.DrawArc(pen, arc, 90f, 90f);
					graphics.DrawLine(pen, (float)xAxis, (float)yAxis + (float)diameter / 2f, (float)xAxis, (float)yAxis + (float)height - (float)diameter / 2f);
					// Resets to Default rather than to the caller's earlier values, so a caller
					// that wants HighQuality after an outline has to set it again.
					graphics.SmoothingMode = SmoothingMode.Default;
					graphics.CompositingQuality = CompositingQuality.Default;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
