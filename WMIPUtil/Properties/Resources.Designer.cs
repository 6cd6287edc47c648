namespace WMIPUtil.Properties {
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Resources;
	using System.Runtime.CompilerServices;


	[DebuggerNonUserCode()]
	[CompilerGenerated()]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		[DebuggerNonUserCode()]
		[CompilerGenerated()]
		internal Resources()
		{
		}

		[DebuggerNonUserCode()]
		[CompilerGenerated()]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new System.Resources.ResourceManager("WMIPUtil.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[DebuggerNonUserCode()]
		[CompilerGenerated()]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		[DebuggerNonUserCode()]
		[CompilerGenerated()]
		internal static string EULA
		{
			get
			{
				return ResourceManager.GetString("EULA", resourceCulture);
			}
		}
	}
}
