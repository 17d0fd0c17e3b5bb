/*
 * Handler signature for a loop start, carrying only the sender.
 */
namespace ZaltaLio.Desktop.Update
{
    public delegate void LoopStartedOperation(object sender);
}
