/*
 * Collection change handler whose signature passes only the sender.
 */
namespace C5 {

	public delegate void CollectionChangedHandler<T>(object sender);
}
