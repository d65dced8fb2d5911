/*
 * Exposes one integer value tagged with its kind: score, life or money.
 */
namespace BBreaker
{
    public interface IProvider
    {
        ProviderType Type { get; }
        int Value { get; }
    }
}
