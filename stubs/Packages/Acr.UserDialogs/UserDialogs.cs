// Stand-in for Acr.UserDialogs (not served here), with only the members the app calls. The phone
// that runs the app sets Instance to its own dialogs, which show the dialog and wait for the user.
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        Name,
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Placeholder { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        void Alert(AlertConfig config);
        Task AlertAsync(string message);
        Task AlertAsync(AlertConfig config);
        Task<bool> ConfirmAsync(ConfirmConfig config);
        Task<PromptResult> PromptAsync(PromptConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }
}
