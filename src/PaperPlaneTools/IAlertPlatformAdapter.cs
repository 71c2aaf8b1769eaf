/*
 * Platform hook for alerts: show, dismiss, register a dismiss callback, and receive named events.
 */
using System;

namespace PaperPlaneTools {
    public interface IAlertPlatformAdapter {
        void SetOnDismiss(Action action);
        void Show(Alert alert);
        void Dismiss();
        void HandleEvent(string name, string value);
    }
}
