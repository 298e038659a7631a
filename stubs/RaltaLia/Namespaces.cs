// Namespaces of the maker's libraries that the instrument imports and uses nothing from.
namespace RaltaLia.Symbols
{
    /// <summary>Has no members; it only gives this namespace a declared type.</summary>
    public class NAMESPACE
    {
    }
}

namespace RaltaLia.Metering
{
    /// <summary>Has no members; it only gives this namespace a declared type.</summary>
    public class NAMESPACE
    {
    }
}

namespace RaltaLia.Utility.Messages
{
    /// <summary>Has no members; it only gives this namespace a declared type.</summary>
    public class NAMESPACE
    {
    }
}

namespace RaltaLia.LVDacEms
{
    /// <summary>Has no members; it only gives this namespace a declared type.</summary>
    public class NAMESPACE
    {
    }
}
