// Small working replacement of the Coding4Fun phone toolkit (Coding4Fun.Phone.Controls) for what the
// app calls: round buttons with an image, and the message and input prompts, which open a Popup over
// the page with OK (and Cancel) and raise Completed with the result and the typed value.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Coding4Fun.Phone.Controls
{
    public class RoundButton : Button
    {
        public ImageSource ImageSource { get; set; }
    }

    public class RoundToggleButton : ToggleButton
    {
        public ImageSource ImageSource { get; set; }
    }

    public enum PopUpResult { Cancelled, Ok }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public T Result { get; set; }
        public TPopUpResult PopUpResult { get; set; }
    }

    public class MessagePrompt
    {
        Popup popup;
        TextBox input;

        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsCancelVisible { get; set; }
        public bool IsAppBarVisible { get; set; }

        public event EventHandler<PopUpEventArgs<string, PopUpResult>> Completed;

        public void Show()
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = Title });
            panel.Children.Add(new TextBlock { Text = Message });
            input = CreateInput();
            if (input != null)
                panel.Children.Add(input);
            AddButton(panel, "ok", PopUpResult.Ok);
            if (IsCancelVisible)
                AddButton(panel, "cancel", PopUpResult.Cancelled);
            popup = new Popup { Child = panel, IsOpen = true };
        }

        internal virtual TextBox CreateInput()
        {
            return null;
        }

        void AddButton(Panel panel, string text, PopUpResult result)
        {
            var button = new Button { Content = text };
            button.Click += (o, e) =>
            {
                popup.IsOpen = false;
                if (Completed != null)
                    Completed(this, new PopUpEventArgs<string, PopUpResult> { PopUpResult = result, Result = input == null ? null : input.Text });
            };
            panel.Children.Add(button);
        }
    }

    public class InputPrompt : MessagePrompt
    {
        public string Value { get; set; }
        /// <summary>
        /// IsSubmitOnEnterKey is only stored and nothing completes the prompt on Enter, whereas the
        /// toolkit's InputPrompt submits when Enter is pressed.
        /// </summary>
        public bool IsSubmitOnEnterKey { get; set; }

        internal override TextBox CreateInput()
        {
            return new TextBox { Text = Value };
        }
    }
}
