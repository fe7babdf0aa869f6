// Namespaces that the scripts import and take nothing from here: each needs a type to exist.

namespace ru.galnenex.settings
{
    /// <summary>
    /// Being internal and empty, the marker adds no usable member and only its presence matters;
    /// the same name is allowed in every namespace because each one is declared in its own.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.uicontrol
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.networking
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.common
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.common.Facebook
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.common.other
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.common.data
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.common.model
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.common.PurchaseFail
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.logic.tutorial
{
    /// <summary>
    /// A nested namespace needs its own declaration, since a marker in ru.galnenex alone would not
    /// let a using of ru.galnenex.logic.tutorial compile.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.data
{
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.injection
{
    internal static class NamespaceMarker
    {
    }
}

namespace com.selretor.game.nardi.ui
{
    /// <summary>
    /// Namespaces outside ru.galnenex are handled the same way, with one empty marker each.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace ru.galnenex.narde.Model
{
    internal static class NamespaceMarker
    {
    }
}
