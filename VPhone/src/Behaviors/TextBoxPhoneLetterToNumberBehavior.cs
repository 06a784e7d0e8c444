/*
 * Rewrites a TextBox's text through PhoneNumberHelper.CorrectChars after every change and shifts
 * the caret by the change in length. The caret keeps its place relative to the text after it.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using VPhone.Framework;
using VPhone.Logic;

namespace VPhone.Behaviors
{
    public class TextBoxPhoneLetterToNumberBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.TextChanged += AssociatedObject_TextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
        }

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;

            var text = tb.Text;
            var correctedText = PhoneNumberHelper.CorrectChars(text);

            // The caret moves back by as many characters as the correction removed. For example, 8
            // characters with the caret at 8, corrected to 6 characters, puts the caret at 6.
            int caretPosition = tb.CaretIndex - (text.Length - correctedText.Length);

            // When the corrected text differs, assigning it re-enters this handler with the new
            // text.
            tb.Text = correctedText;
            tb.CaretIndex = AllarenDataHelper.ValueToRange(caretPosition, 0, correctedText.Length);

            e.Handled = true;
        }
    }
}
