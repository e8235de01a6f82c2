// Stand-in for the Acr.UserDialogs library (not served by the package registry): the members the
// app calls. A dialog is held in UserDialogs.Shown for the phone stand-in (or a test) to show and
// answer; the Task of an AlertAsync or ConfirmAsync completes with that answer.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    /// <summary>
    /// A dialog on the screen: its texts and buttons. Answer(n) presses button n and closes it;
    /// a progress dialog has no buttons and closes when the app hides it.
    /// </summary>
    public class ShownDialog
    {
        private readonly Action<int> onAnswer;

        internal ShownDialog(string title, string message, string[] buttons, Action<int> onAnswer)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            this.onAnswer = onAnswer;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        public void Answer(int button)
        {
            UserDialogs.Close(this);
            onAnswer?.Invoke(button);
        }
    }

    public static class UserDialogs
    {
        private static readonly List<ShownDialog> shown = new List<ShownDialog>();

        /// <summary>
        /// Defaults to this stub's dialogs, so reading Instance works without Init. On Android, the
        /// library throws until Init has been called.
        /// </summary>
        public static IUserDialogs Instance { get; set; } = new HostUserDialogs();

        /// <summary>
        /// Does nothing in this stub, whereas the library on Android keeps the activity it shows
        /// dialogs on.
        /// </summary>
        public static void Init(object activity)
        {
        }

        /// <summary>
        /// The dialogs on the screen, oldest first.
        /// </summary>
        public static IReadOnlyList<ShownDialog> Shown
        {
            get
            {
                lock (shown)
                {
                    return shown.ToArray();
                }
            }
        }

        /// <summary>
        /// Puts a dialog on the screen; onAnswer gets the index of the button pressed.
        /// </summary>
        public static ShownDialog Open(string title, string message, string[] buttons, Action<int> onAnswer)
        {
            var dialog = new ShownDialog(title, message, buttons, onAnswer);
            lock (shown)
            {
                shown.Add(dialog);
            }
            return dialog;
        }

        internal static void Close(ShownDialog dialog)
        {
            lock (shown)
            {
                shown.Remove(dialog);
            }
        }
    }

    internal class HostUserDialogs : IUserDialogs
    {
        /// <summary>
        /// The stub ignores onCancel, cancelText and maskType, so the progress dialog never gets a
        /// cancel button. The library shows one when onCancel is given.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var progress = new ProgressDialog { Title = title };
            if (show)
            {
                progress.Show();
            }
            return progress;
        }

        public IDisposable Alert(AlertConfig config)
        {
            var dialog = UserDialogs.Open(config.Title, config.Message, new[] { config.OkText }, button => config.OnAction?.Invoke());
            return new Closer(dialog);
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var answered = new TaskCompletionSource<bool>();
            UserDialogs.Open(title, message, new[] { okText ?? "OK" }, button => answered.TrySetResult(true));
            return answered.Task;
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            return ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText, cancelToken);
        }

        /// <summary>
        /// cancelToken is ignored here, as it is in AlertAsync. In the library, cancelling the
        /// token closes the dialog and cancels the task.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var answered = new TaskCompletionSource<bool>();
            UserDialogs.Open(title, message, new[] { okText ?? "OK", cancelText ?? "Cancel" }, button => answered.TrySetResult(button == 0));
            return answered.Task;
        }

        private class ProgressDialog : IProgressDialog
        {
            private ShownDialog dialog;

            public string Title { get; set; }

            public bool IsShowing => dialog != null;

            public void Show()
            {
                if (dialog == null)
                {
                    dialog = UserDialogs.Open(Title, null, new string[0], null);
                }
            }

            public void Hide()
            {
                if (dialog != null)
                {
                    UserDialogs.Close(dialog);
                    dialog = null;
                }
            }

            public void Dispose()
            {
                Hide();
            }
        }

        private class Closer : IDisposable
        {
            private readonly ShownDialog dialog;

            public Closer(ShownDialog dialog)
            {
                this.dialog = dialog;
            }

            public void Dispose()
            {
                UserDialogs.Close(dialog);
            }
        }
    }
}
