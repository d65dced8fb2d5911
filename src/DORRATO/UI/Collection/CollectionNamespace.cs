namespace DORRATO.UI.Collection
{
	// Holds the namespace that files import; nothing in it is used yet.
	internal static class CollectionNamespace
	{
	}
}
