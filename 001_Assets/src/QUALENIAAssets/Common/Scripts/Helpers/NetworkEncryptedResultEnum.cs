/*
 * Two result values, ok (zero, the default) and err.
 */
namespace com.belvaro.rtnetwork
{
    public enum NetworkEncryptedResultEnum
    {
        ok,
        err
    }
}
