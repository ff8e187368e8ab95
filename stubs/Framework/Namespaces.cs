// Stand-in for the absent host framework: namespaces the plug-in imports without using a type of them.
// Each needs a type to exist; the stand-in has nothing else to put in them.

namespace PELTELOR.ElreVia.SFCEditorControl
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.POUEditorControl
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.CommandFramework
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Commands
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.VariableUsage
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.UtilitiesContrib
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.Undo
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Controls.PropertyControl
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.Projects
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.Notification
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.Language
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Jump
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Engine
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Declaration
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.Breadcrumbs
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.ApplicationService
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.Actions
{
	internal static class NamespaceMarker
	{
	}
}

namespace PELTELOR.ElreVia.Core.Monitoring
{
	internal static class NamespaceMarker
	{
	}
}
