/*
 * Declares the delegate type for events whose arguments deliver a message chain.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
