/*
 * Contract for a window that can be shown, resized and can report its activation.
 */
using System;

namespace ZaltaLio.Desktop.ViewModel
{
    public interface IView
    {
        void ShowWindow();
        void SetHeight(int height);
        event EventHandler WindowActivated;
    }
}
