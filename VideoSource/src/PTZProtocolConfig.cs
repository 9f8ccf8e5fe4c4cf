/*
 * Plain data holders for PTZ protocol settings and serial port settings. Most port settings pair a
 * current value with an Allow list of permitted values, but nothing checks that the current value
 * is in its list. Getters return the live lists and arrays, so callers change them in place, and
 * setters store any reference, including null.
 */
using System.Collections.Generic;

namespace VideoSource
{

  public class PTZProtocolConfig
  {
    /// <summary>
    /// Starts empty, so a new config offers no port configurations until they are added.
    /// </summary>
    private List<PortConfiguration> portConfigurationList = new List<PortConfiguration>();
    private bool isAllowFileProtocol;
    private List<string> allowProtocolName = new List<string>();

    public List<PortConfiguration> PortConfigurationList
    {
      get { return portConfigurationList; }
      set { portConfigurationList = value; }
    }
    
    public bool IsAllowFileProtocol
    {
      get { return isAllowFileProtocol; }
      set { isAllowFileProtocol = value; }
    }
    
    public List<string> AllowProtocolName
    {
      get { return allowProtocolName; }
      set { allowProtocolName = value; }
    }

    /// <summary>
    /// Defaults to 1 and is kept separately from DevicesAddresses: setting one never updates the
    /// other.
    /// </summary>
    private int _DeviceAddress = 1;
    
    public int DeviceAddress
    {
      get { return _DeviceAddress; }
      set { _DeviceAddress = value; }
    }
    
    /// <summary>
    /// Defaults to a single address, 1, matching the DeviceAddress default.
    /// </summary>
    int[] devicesAdresses = new int[] { 1 };
    
    public int[] DevicesAddresses
    {
      get { return devicesAdresses; }
      set { devicesAdresses = value; }
    }
    
    /// <summary>
    /// Auto-property that defaults to false.
    /// </summary>
    public bool IsUpdatePTZProtocolSettingsSupported {get;set;}

    public PTZProtocolConfig()
    {    
    }

  }

  /// <summary>
  /// Describes one serial port setup: the protocol name, the selected line parameters and the
  /// options the UI may offer for each.
  /// </summary>
  public class PortConfiguration
  {
    List<int> allowBaudRate = new List<int>();
    List<byte> allowDataBit = new List<byte>();
    List<byte> allowStopBit = new List<byte>();
    List<CheckType> allowCheck = new List<CheckType>();
    List<FlowControl> allowFlowControl = new List<FlowControl>();
    /// <summary>
    /// Defaults to RS485. The numeric fields start at 0, ProtocolName starts null and the enums
    /// start at their zero value.
    /// </summary>
    PortType type = PortType.RS485;
    private string _ProtocolName;
    
    public string ProtocolName
    {
      get { return _ProtocolName; }
      set { _ProtocolName = value; }
    }
    
    private int _BaudRate;
    
    public int BaudRate
    {
      get { return _BaudRate; }
      set { _BaudRate = value; }
    }
    
    public List<int> AllowBaudRate
    {
      get { return allowBaudRate; }
      set { allowBaudRate = value; }
    }
    
    private byte _DataBit;
    
    public byte DataBit
    {
      get { return _DataBit; }
      set { _DataBit = value; }
    }
    
    public List<byte> AllowDataBit
    {
      get { return allowDataBit; }
      set { allowDataBit = value; }
    }
    
    private byte _StopBit;
    
    public byte StopBit
    {
      get { return _StopBit; }
      set { _StopBit = value; }
    }
    
    public List<byte> AllowStopBit
    {
      get { return allowStopBit; }
      set { allowStopBit = value; }
    }
    
    private CheckType _Check;
    
    public CheckType Check
    {
      get { return _Check; }
      set { _Check = value; }
    }
    
    public List<CheckType> AllowCheck
    {
      get { return allowCheck; }
      set { allowCheck = value; }
    }
    
    private FlowControl _FlowCtrl;
    
    public FlowControl FlowCtrl
    {
      get { return _FlowCtrl; }
      set { _FlowCtrl = value; }
    }
    
    public List<FlowControl> AllowFlowControl
    {
      get { return allowFlowControl; }
      set { allowFlowControl = value; }
    }

    public PortType Type    {
      get { return type; }
      set { type = value; }
    }

    public PortConfiguration()
    {    
    }
  }
}
