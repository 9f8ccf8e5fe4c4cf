namespace Peldatro.Intercom.Controls
{
	using Peldatro.NetworkDeviceInfo;
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Linq;

	public partial class IpDdnsPicker : UserControl
	{
		public string Text
		{
			get
			{
				if (cbIP.Visible)
				{
					if (cbIP.Text.Contains(' '))
						return cbIP.Text.Split(' ')[0];
					else
						return cbIP.Text;
				}
				else
				{
					return tbIP.Text;
				}
			}
		}

		[Browsable(true)]
		public event EventHandler TextChanged;
		protected override void OnTextChanged(EventArgs e)
		{
			if (TextChanged != null)
				TextChanged(this, e);
		}

		public IpDdnsPicker()
		{
			InitializeComponent();
		}

		public void SetItems(string ipAddress)
		{
			SetItems(new List<NetworkInterfaceInfo>() { new NetworkInterfaceInfo() { IPAddress = ipAddress } });
		}
		/// <summary>
		/// With no items both boxes are emptied and visibility stays as it was; with several, the
		/// first entry is preselected.
		/// </summary>
		public void SetItems(List<NetworkInterfaceInfo> items)
		{
			_ifaceInfos = items;

			tbIP.Text = cbIP.Text = "";
			if (_ifaceInfos.Count > 1)
			{
				tbIP.Visible = false;
				cbIP.Visible = true;
				cbIP.Items.Clear();
				foreach (NetworkInterfaceInfo _ifaceInfo in _ifaceInfos)
				{
					cbIP.Items.Add(_ifaceInfo.IPAddress + "   " + _ifaceInfo.Type.ToString());
				}
				if (cbIP.Items.Count > 0)
				{
					cbIP.SelectedIndex = 0;
				}
			}
			else if (_ifaceInfos.Count == 1)
			{
				tbIP.Visible = true;
				cbIP.Visible = false;
				tbIP.Text = _ifaceInfos[0].IPAddress;
			}
		}

		List<NetworkInterfaceInfo> _ifaceInfos;
		private void cbIP_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnTextChanged(e);
		}

		private void cbIP_TextChanged(object sender, EventArgs e)
		{
			OnTextChanged(e);
		}

		private void tbIP_TextChanged(object sender, EventArgs e)
		{
			OnTextChanged(e);
		}
	}
}
