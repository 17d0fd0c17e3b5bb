/*
 * Handler signature for a detected update, with its details in UpdateDetectedEventArgs.
 */
namespace ZaltaLio.Desktop.Update
{
    public delegate void UpdateDetected(object sender, UpdateDetectedEventArgs e);
}
