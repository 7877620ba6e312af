/*
 * Builds a row of single-digit boxes whose count follows NumberOfDigits, moves focus forward as
 * each box is filled, and runs CodeEnteredCommand with the joined code once every box holds a
 * digit. Changing NumberOfDigits detaches and removes the old boxes, then creates new ones
 * numbered by position and subscribes DigitEnteredHandler to each. Each box reports only a valid
 * digit, after which the handler advances focus and checks all boxes. Dispose unsubscribes the
 * handler from the current boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CmCodeInput : ContentView, IDisposable
    {
        public CmCodeInput()
        {
            InitializeComponent();
        }

        public int NumberOfDigits
        {
            get => (int)GetValue(NumberOfDigitsProperty);
            set => SetValue(NumberOfDigitsProperty, value);
        }

        public static BindableProperty CodeEnteredCommandProperty =
            BindableProperty.Create(
                nameof(CodeEnteredCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(CmCodeInput),
                null,
                BindingMode.OneWay);

        public System.Windows.Input.ICommand CodeEnteredCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(CodeEnteredCommandProperty);
            set => SetValue(CodeEnteredCommandProperty, value);
        }

        public static BindableProperty NumberOfDigitsProperty =
            BindableProperty.Create(
                nameof(NumberOfDigits),
                typeof(int),
                typeof(CmCodeInput),
                0,
                BindingMode.OneWay,
                null,
                NumberOfDigitsChanged,
                null,
                null,
                null);

        /// <summary>
        /// Null until NumberOfDigits first changes from its default of 0, because the change
        /// callback runs only on a new value; indexed by each box's Position.
        /// </summary>
        public List<CmDigitEntry> Digits { get; set; }

        private static void NumberOfDigitsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is CmCodeInput codeInput) || !(newValue is int numberOfDigitsValue))
            {
                return;
            }

            // Unsubscribing before removal stops discarded boxes from still calling this control's
            // handler.
            if (codeInput.Digits != null)
            {
                foreach (var oldDigit in codeInput.Digits)
                {
                    oldDigit.DigitChanged -= codeInput.DigitEnteredHandler;
                    codeInput.content.Children.Remove(oldDigit);
                }
            }

            codeInput.Digits = new List<CmDigitEntry>();

            // Position equals the list index, which DigitEnteredHandler relies on to find the next
            // box.
            for (int i = 0; i < numberOfDigitsValue; i++)
            {
                var digitEntry = new CmDigitEntry();
                digitEntry.DigitChanged += codeInput.DigitEnteredHandler;
                digitEntry.Position = i;
                codeInput.Digits.Add(digitEntry);
                codeInput.content.Children.Add(digitEntry);
            }
        }

        public void DigitEnteredHandler(object sender, EventArgs e)
        {
            if (!(sender is CmDigitEntry entry))
            {
                return;
            }

            if (!entry.IsEntered)
            {
                return;
            }

            // With 4 digits, filling position 2 focuses position 3, while filling position 3, the
            // last, drops focus instead.
            if (entry.Position < NumberOfDigits - 1)
            {
                Digits[entry.Position + 1].FocusInput();
            }
            else
            {
                Digits[entry.Position].UnfocusInput();
            }

            var isAllDigitsEntered = Digits.All(x => x.IsEntered);

            if (!isAllDigitsEntered)
            {
                return;
            }

            // Boxes can be filled out of order, so TriggeredOnEnd is true only when the box
            // completing the code is the last one; filling position 1 last in a 4-box code gives
            // false.
            CodeEnteredCommand?.Execute(new CodeEntryModel
            {
                Code = string.Join("", Digits.Select(x => x.Text)),
                TriggeredOnEnd = entry.Position == Digits.Count - 1
            });
        }

        /// <summary>
        /// Only detaches the handler, and the boxes stay in the layout.
        /// </summary>
        public void Dispose()
        {
            foreach (var digit in Digits)
            {
                digit.DigitChanged -= DigitEnteredHandler;
            }
        }
    }
}
