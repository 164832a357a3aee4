namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Result of getting a registry, stored by name in the registry's Result attribute.
    /// </summary>
    public enum DocumentRegistryResult
    {
        Success,
        Error,
    }
}
