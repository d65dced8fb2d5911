namespace DORRATO.Input
{
	// Holds the namespace that files import; nothing in it is used yet.
	internal static class InputNamespace
	{
	}
}
