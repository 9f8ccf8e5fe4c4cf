using System;

namespace VisualComponents.ShadowedComponents
{
	/// <summary>
	/// An IPTextBox in a ShadowedContainer, which draws the glow around it while it has focus.
	/// The box's TextChanged and TextEntered are raised again with this control as sender.
	/// </summary>
	public class IPTextBoxShadowed : ShadowedContainer
	{
		private readonly IPTextBox ipTextBox = new IPTextBox();

		public event EventHandler TextEntered;
		public new event EventHandler TextChanged;

		public new string Text
		{
			get { return ipTextBox.Text; }
			set { ipTextBox.Text = value; }
		}

		public IPTextBoxShadowed()
		{
			ipTextBox.TextChanged += (sender, e) => TextChanged?.Invoke(this, e);
			ipTextBox.TextEntered += (sender, e) => TextEntered?.Invoke(this, e);
			Controls.Add(ipTextBox);
		}
	}
}
