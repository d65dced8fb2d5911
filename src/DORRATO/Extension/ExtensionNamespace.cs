namespace DORRATO.Extension
{
	// Holds the namespace that files import; nothing in it is used yet.
	internal static class ExtensionNamespace
	{
	}
}
