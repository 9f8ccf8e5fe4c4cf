/*
 * Shows a device's network settings in read-only fields, one tab page per filled entry. On load it
 * asks the device node for both main and reserve interface info, fills existing tab pages in
 * order, and clones the designer's first page when pages run out. Fields are matched by
 * control-name prefix, so the numbered names given to cloned controls still match. Closing the
 * form cancels the shared token source.
 */
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VideoSource;

namespace ElbeTo
{
    public partial class NetworkSettingsForm : Form
	{
		CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
		CancellationToken cancelToken;
		DeviceNode deviceNode;

		public NetworkSettingsForm(DeviceNode deviceNode)
		{
			InitializeComponent();
			shadowComponent.Initialize(this);
			cancelToken = cancelTokenSource.Token;
			this.deviceNode = deviceNode;
		}

		private void NetworkSettingsForm_Load(object sender, EventArgs e)
		{
			// With no device node the designer's page keeps its resource defaults.
			if (deviceNode != null)
			{
				int pageCounter = 0;
				var networkInterfaceInfo = deviceNode.GetDeviceInfo(getMainInterfaceInfo:true, getReserveInterfaceInfo:true);
				foreach (var deviceInfo in networkInterfaceInfo)
				{
					try
					{
						TabPage curTabPage = null;
						// pageCounter only advances when an existing page is reused, not when a
						// page is created.
						if (pageCounter < tabControl.TabPages.Count)
						{
							curTabPage = tabControl.TabPages[pageCounter++];
						}
						else
						{
							// Ethernet entries get their new page inserted at the front; other
							// types are appended.
							curTabPage = CreateTabPage(tabControl.TabPages[0], deviceInfo.MainNetworkInterfaceType == ConnectionType.Ethernet);
						}

						curTabPage.Text = deviceInfo.MainNetworkInterfaceType.ToString();

						foreach (Control styleControl in curTabPage.Controls)
						{
							// Prefix matching lets a clone such as "iptbIP_2" be filled like
							// "iptbIP"; controls matching no prefix, such as labels, are left
							// unchanged.
							if (styleControl.Name.StartsWith("iptbIP"))
							{
								styleControl.Text = deviceInfo.IPAddress;
							}
							else if (styleControl.Name.StartsWith("tbHTTP"))
							{
								styleControl.Text = deviceInfo.WebPort.ToString();
							}
							else if (styleControl.Name.StartsWith("tbData"))
							{
								styleControl.Text = deviceInfo.DataPort.ToString();
							}
							else if (styleControl.Name.StartsWith("tbModel"))
							{
								styleControl.Text = deviceInfo.Model;
							}
							else if (styleControl.Name.StartsWith("tbName"))
							{
								styleControl.Text = deviceInfo.Name;
							}
							else if (styleControl.Name.StartsWith("iptbGateway"))
							{
								styleControl.Text = deviceInfo.Gateway;
							}
							else if (styleControl.Name.StartsWith("iptbMask"))
							{
								styleControl.Text = deviceInfo.Mask;
							}
							else if (styleControl.Name.StartsWith("tbMAC"))
							{
								styleControl.Text = deviceInfo.MacAddressPresent;
							}
						}
					}
					catch (Exception ex)
					{
						// Any failure while filling a page leaves the Load handler as
						// ShowNetworkConfigException, carrying the entry's IP and its data port
						// cast to ushort.
						throw new ShowNetworkConfigException(new ConString()
						{
							ip = deviceInfo.IPAddress,
							port = (ushort)deviceInfo.DataPort
						}, ex, Peldatro.DifferentPublishExceptions.PublishVariants.Log);
					}
				}
			}
		}

		private void NetworkSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancels the token source created with the form, whose token the constructor stored.
			cancelTokenSource.Cancel();
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		TabPage CreateTabPage(TabPage sample, bool firstInOrder)
		{
			TabPage newPage = new TabPage()
			{
				Top = sample.Top,
				Left = sample.Left,
				Width = sample.Width,
				Height = sample.Height,
				BackColor = sample.BackColor
			};

			if (firstInOrder)
				tabControl.TabPages.Insert(0, newPage);
			else
				tabControl.TabPages.Add(newPage);

			// Only the properties set below are copied; anything else on a clone, such as an IP
			// box's range or read-only colour, keeps the type's defaults.
			foreach (Control styleControl in sample.Controls)
			{
				Type ctrlType = styleControl.GetType();
				Control newControl = Activator.CreateInstance(ctrlType) as Control;
				
				newPage.Controls.Add(newControl);

				// Count is read after the page is added, so with one designer page the first clone
				// of "tbMAC" becomes "tbMAC_2".
				newControl.Name = $"{styleControl.Name}_{tabControl.TabPages.Count}";
				newControl.Top = styleControl.Top;
				newControl.Left = styleControl.Left;
				newControl.Width = styleControl.Width;
				newControl.Height = styleControl.Height;
				newControl.ForeColor = styleControl.ForeColor;
				newControl.BackColor = styleControl.BackColor;
				newControl.Text = styleControl.Text;
				newControl.Enabled = styleControl.Enabled;
				newControl.Visible = styleControl.Visible;

				// ReadOnly is not on Control, so it is copied by reflection.
				var property = ctrlType
					.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.FirstOrDefault(p => p.Name == "ReadOnly");

				// Types without a public ReadOnly property, such as Label, skip this copy.
				if (property != null)
					property.SetValue(newControl, property.GetValue(styleControl, null), null);
			}

			return newPage;
		}
	}
}
