/*
 * Toggles SoundEnabled on each click and labels itself to match.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torvorix.Hmi.Core.Controls
{
    /// <summary>
    /// A button that turns the sound on or off and shows which it is.
    /// </summary>
    public class SoundButton : Button
    {
        /// <summary>
        /// Binds two-way by default, so a click writes back to its source; the callback changes
        /// Content only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty SoundEnabledProperty = DependencyProperty.Register(
            nameof(SoundEnabled), typeof(bool), typeof(SoundButton),
            new FrameworkPropertyMetadata(true, (d, e) => ((SoundButton)d).Content = (bool)e.NewValue ? "Sound on" : "Sound off") { BindsTwoWayByDefault = true });

        public SoundButton()
        {
            // Set by hand because the default value of true raises no change callback, so the text
            // would otherwise stay empty.
            Content = "Sound on";
            Click += (sender, e) => SoundEnabled = !SoundEnabled;
        }

        public bool SoundEnabled
        {
            get => (bool)GetValue(SoundEnabledProperty);
            set => SetValue(SoundEnabledProperty, value);
        }
    }
}
