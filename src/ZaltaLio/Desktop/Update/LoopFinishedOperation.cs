/*
 * Handler signature for a finished loop, reporting whether an update is required.
 */
namespace ZaltaLio.Desktop.Update
{
    public delegate void LoopFinishedOperation(object sender, bool UpdateRequired);
}
