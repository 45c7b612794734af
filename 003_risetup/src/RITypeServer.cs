/*
 * Distinguishes the server roles the setup can configure.
 */
namespace risetup
{
    internal enum RITypeServer
    {
        RIStandAlone,
        RERIDedicated,
        RIStandAloneWithoutReplication
    }
}
