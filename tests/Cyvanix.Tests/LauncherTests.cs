using Xunit;

namespace Cyvanix.Tests
{
    public class LauncherTests
    {
    }
}
