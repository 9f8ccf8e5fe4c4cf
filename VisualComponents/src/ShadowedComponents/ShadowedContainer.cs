/*
 * Hosts one child control inset by ShadowSize on every side, and paints a frame in ShadowColor
 * around it only while that child has focus. Sizes are kept in step both ways. When the container
 * resizes, the child is set to the container size minus twice the shadow. When the child resizes
 * on its own, the container is resized to fit it. The isManualResizing flag stops these two paths
 * from feeding each other. The frame shapes are recomputed whenever the size or ShadowSize changes
 * and are drawn from OnPaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace VisualComponents.ShadowedComponents
{
	[ToolboxItem(false)]
	public class ShadowedContainer : UserControl
	{
		/// <summary>
		/// Gap between the child and each edge, and the frame thickness; every size calculation
		/// doubles it because it applies to both sides.
		/// </summary>
		private Size shadowSize = new Size(2,2);
		private Color shadowColor = Color.Gold;

		/// <summary>
		/// True only while ChangeControlSize sets the child's size, so the child's SizeChanged
		/// handler does not resize the container in response.
		/// </summary>
		private bool isManualResizing = false;
		private bool isControlFocused;

		/// <summary>
		/// Holds only the most recently added control; each OnControlAdded call replaces it.
		/// </summary>
		private Control ItemControl;

		public Size ShadowSize
		{
			get { return shadowSize; }
			set 
			{ 
				shadowSize = value;
				SetRectangles();
			}
		}

		[DefaultValue(typeof(Color),"Gold")]
		public Color ShadowColor
		{
			get{return shadowColor;}
			// The old brush is disposed before the new one is created, so only one brush is held
			// at a time.
			set{shadowColor=value; if(shadowBrush!=null) shadowBrush.Dispose(); shadowBrush  = new SolidBrush(shadowColor);}
		}
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// With the default 2x2 shadow the child is placed at (2,2).
			ItemControl=e.Control;
			Point location = new Point(ShadowSize.Width,ShadowSize.Height);
			ItemControl.Location=location;
			ChangeControlSize(ItemControl);
			ItemControl.GotFocus+=new EventHandler(Control_GotFocus);
			ItemControl.LostFocus+=new EventHandler(Control_LostFocus);
			ItemControl.SizeChanged+=new EventHandler(ItemControl_SizeChanged);
		}

		private void ItemControl_SizeChanged(object sender, EventArgs e)
		{
			if(!isManualResizing)
			{
				ThisResize();
			}
		}

		/// <summary>
		/// For example, a 281x32 container with a 2x2 shadow gives a 277x28 child.
		/// </summary>
		private void ChangeControlSize(Control control)
		{
			isManualResizing = true;
			control.AutoSize=false;
			control.Height=this.Height - 2*ShadowSize.Height;
			control.Width=this.Width - 2*ShadowSize.Width;
			isManualResizing=false;
		}

		protected void Control_LostFocus(object sender, EventArgs e)
		{
			isControlFocused=false;
			Invalidate();
		}

		protected void Control_GotFocus(object sender, EventArgs e)
		{
			isControlFocused=true;
			Invalidate();
		}

		private void ThisResize()
		{
			// For example, a 134x20 child with a 2x2 shadow gives a 138x24 container.
			if(this.Width!=ItemControl.Width+2*ShadowSize.Width)
			{
				this.Width=ItemControl.Width+2*ShadowSize.Width;
			}
			if(this.Height != ItemControl.Height+2*ShadowSize.Height)
			{
				this.Height=ItemControl.Height+2*ShadowSize.Height;
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{	
			base.OnSizeChanged(e);
			if(ItemControl!=null)
			{
				ChangeControlSize(ItemControl);
			}
			SetRectangles();
		}

		private void SetRectangles()
		{
			// The vertical rectangle spans the full width and is inset at the top and bottom. The
			// horizontal one spans the full height and is inset at the left and right. Together
			// they form a cross that leaves the four corners empty.
			Size verticalRectSize=new Size(this.Width,this.Height - 2*ShadowSize.Height);
			Rectangle verticalRect = new Rectangle(new Point(0,ShadowSize.Height),verticalRectSize);
			
			Size horizontalRectSize=new Size(this.Width-2*ShadowSize.Width,this.Height);
			Rectangle horizontalRect = new Rectangle(new Point(ShadowSize.Width,0),horizontalRectSize);

			borderRects = new Rectangle[]{verticalRect,horizontalRect};

			// Ellipses with a diameter of twice the shadow fill the empty corners, rounding them
			// off.
			Size pieSize = new Size(2*ShadowSize.Width,2*ShadowSize.Height);
			topLeftPie = new Rectangle(new Point(0,0),pieSize);
			topRightPie = new Rectangle(new Point(this.Width-2*ShadowSize.Width-1,0),pieSize);
			bottomLeftPie = new Rectangle(new Point(0,this.Height-2*ShadowSize.Height-1),pieSize);
			bottomRightPie = new Rectangle(new Point(this.Width-2*ShadowSize.Width-1,this.Height-2*ShadowSize.Height-1),pieSize);
		}

		private Brush shadowBrush;

		private Rectangle[] borderRects;

		private Rectangle topLeftPie;
		private Rectangle topRightPie;
		private Rectangle bottomLeftPie;
		private Rectangle bottomRightPie;

		private void DrawShadow(Graphics g)
		{
			g.FillRectangles(shadowBrush,borderRects);
			g.FillEllipse(shadowBrush,topLeftPie);
			g.FillEllipse(shadowBrush,topRightPie);
			g.FillEllipse(shadowBrush,bottomLeftPie);
			g.FillEllipse(shadowBrush,bottomRightPie);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			// The focus handlers set this flag and invalidate, so the frame appears and disappears
			// with the child's focus.
			if(isControlFocused)
			{
				DrawShadow(e.Graphics);
			}
		}

		private System.ComponentModel.Container components = null;
		#region Component Designer generated code
		
		public ShadowedContainer()
		{
			InitializeComponent();
			SetStyle( ControlStyles.UserPaint, true);
			this.BackColor=Color.Transparent;
			// Initial brush for the default color; the ShadowColor setter replaces it.
			shadowBrush  = new SolidBrush(shadowColor);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(shadowBrush != null)
				{
					shadowBrush.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ShadowedContainer
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Name = "ShadowedContainer";
			this.Size = new System.Drawing.Size(281, 32);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
