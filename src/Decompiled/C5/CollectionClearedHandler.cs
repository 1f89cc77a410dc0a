/*
 * Collection clear handler that passes the sender and a ClearedEventArgs.
 */
namespace C5 {

	public delegate void CollectionClearedHandler<T>(object sender, ClearedEventArgs eventArgs);
}
