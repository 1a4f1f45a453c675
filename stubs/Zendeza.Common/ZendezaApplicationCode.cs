// Stand-in for the maker's Zendeza.Common.ZendezaApplicationCode: the code of each
// Zendeza application, written into the unlock request as an Int16 (CodeLocker.cs).
// The maker's real numbers are not known; only the member the callers use exists here.
namespace Zendeza.Common
{
    public enum ZendezaApplicationCode : short
    {
        CameraControlClient = 1
    }
}
