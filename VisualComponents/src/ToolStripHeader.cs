/*
 * Puts a Label into a context-menu item as a header. Colours, text, ellipsis and maximum width all
 * read and write the hosted label through LabelControl.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;

namespace VisualComponents
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ContextMenuStrip)]
	[DesignerCategoryAttribute("code")]
	public class ToolStripHeader : ToolStripControlHost
	{
		public ToolStripHeader() : base(new Label())
		{
			// The label is transparent and auto-sized. Turning ellipsis on through the property
			// also caps the label's height.
			LabelControl.BackColor = Color.Transparent;
			AutoEllipsis = true;
			LabelControl.AutoSize = true;
		}

		#region Properties

		[Browsable(false), NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Label LabelControl
		{
			get
			{
				// When the hosted control is not a Label, each call returns a new unattached
				// Label, so writes through it have no visible effect.
				if (Control != null && Control is Label)
				{
					return Control as Label;
				}

				return new Label();
			}
		}

		public override Color ForeColor
		{
			get { return this.LabelControl.ForeColor; }
			set
			{
				this.LabelControl.ForeColor = value;
			}
		}

		public override Color BackColor
		{
			get { return this.LabelControl.BackColor; }
			set
			{
				this.LabelControl.BackColor = value;
			}
		}

		public override string Text
		{
			get
			{
				return LabelControl.Text;
			}
			set
			{
				LabelControl.Text = value;
			}
		}

		[Category("Custom Information"),
		Description("Minimum width"),
		DefaultValue(0),
		Browsable(true),
		Localizable(true),
		NotifyParentProperty(true)]
		public int MaximumWidth
		{
			get
			{
				return LabelControl.MaximumSize.Width;
			}

			set
			{
				// A height of 12 applies with ellipsis on and 0 with it off. In MaximumSize, 0
				// means no limit for that dimension.
				this.LabelControl.MaximumSize = new Size(value, AutoEllipsis ? 12 : 0);
			}
		}

		[Category("Custom Information"),
		Description("Auto ellipsis"),
		DefaultValue(true),
		Browsable(true),
		Localizable(true),
		NotifyParentProperty(true)]
		public bool AutoEllipsis
		{
			get
			{
				return LabelControl.AutoEllipsis;
			}

			set
			{
				this.LabelControl.AutoEllipsis = value;
				this.LabelControl.MaximumSize = new Size(
					this.LabelControl.MaximumSize.Width, value ? 12 : 0);
			}
		}

		#endregion
	}
}
