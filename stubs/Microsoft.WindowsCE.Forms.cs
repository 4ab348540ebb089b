// Stand-in for Microsoft.WindowsCE.Forms, the .NET Compact Framework's device library, which no
// registry serves: only the members SmartGuide calls. A desktop has no hardware buttons, so a
// HardwareButton only holds its settings.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// the application keys of a device
	/// </summary>
	public enum HardwareKeys
	{
		ApplicationKey1,
		ApplicationKey2,
		ApplicationKey3,
		ApplicationKey4,
		ApplicationKey5,
		ApplicationKey6
	}

	/// <summary>
	/// associates a hardware key of the device with a control
	/// </summary>
	public class HardwareButton
	{
		public Control AssociatedControl { get; set; }

		public HardwareKeys HardwareKey { get; set; }
	}
}
