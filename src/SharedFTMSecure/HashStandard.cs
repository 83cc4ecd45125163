/*
 * Names SHA-1, SHA-256 and SHA-512 as selectable hash algorithms.
 */
namespace SharedFTMSecure
{
    public enum HashStandard
    {
        SHA1,
        SHA256,
        SHA512
    }
}
