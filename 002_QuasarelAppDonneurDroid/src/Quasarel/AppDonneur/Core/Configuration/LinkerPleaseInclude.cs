/*
 * Gives the Xamarin linker code-level references to members of Android widgets, Activity, the
 * binding interfaces, Console and Akavache's SQLite blob cache so they survive linking. Each
 * Include method subscribes to an event or reads and writes a property of its parameter. The
 * handlers mostly write back a value derived from the same property, such as Text ?? "" or
 * !Checked, so each one reaches both the getter and the setter. The Preserve attribute on the
 * class keeps these methods themselves.
 */
using System;

using Xamarin.Forms.Internals;

using Android.App;
using Android.Widget;
using Android.Views;
using Android.Text;
using Akavache.Sqlite3;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Quasarel.AppDonneur.Core.Configuration
{
    /// <summary>
    /// This class is responsible for telling the linker which classes not to discard
    /// </summary>
    [Preserve( AllMembers = true )]
    public class LinkerPleaseInclude
    {
        public void Include( Button button )
        {
            // The ?? "" form leaves Text as it was unless it is null, while still referencing both
            // the getter and the setter.
            button.Click += ( s, e ) => { button.Text = button.Text ?? ""; };
        }

        public void Include( CheckBox checkBox )
        {
            checkBox.CheckedChange += ( sender, args ) => { checkBox.Checked = !checkBox.Checked; };
        }

        public void Include( Switch @switch )
        {
            @switch.CheckedChange += ( sender, args ) => { @switch.Checked = !@switch.Checked; };
        }

        public void Include( View view )
        {
            view.Click += ( s, e ) => { view.ContentDescription = view.ContentDescription ?? ""; };
        }

        public void Include( TextView text )
        {
            text.AfterTextChanged += ( sender, args ) => { text.Text = text.Text ?? ""; };
            text.Hint = text.Hint ?? "";
        }

        public void Include( CheckedTextView text )
        {
            text.AfterTextChanged += ( sender, args ) => { text.Text = text.Text ?? ""; };
            text.Hint = text.Hint ?? "";
        }

        public void Include( CompoundButton cb )
        {
            cb.CheckedChange += ( sender, args ) => { cb.Checked = !cb.Checked; };
        }

        public void Include( SeekBar sb )
        {
            // Reads Progress and assigns it, so both accessors of SeekBar.Progress and the
            // ProgressChanged event are referenced.
            sb.ProgressChanged += ( sender, args ) => { sb.Progress = sb.Progress + 1; };
        }

        public void Include( RadioGroup radioGroup )
        {
            radioGroup.CheckedChange += ( sender, args ) => { radioGroup.Check( args.CheckedId ); };
        }

        public void Include( RadioButton radioButton )
        {
            radioButton.CheckedChange += ( sender, args ) => { radioButton.Checked = args.IsChecked; };
        }

        public void Include( RatingBar ratingBar )
        {
            // Adding 0 keeps the value while touching the Rating getter and setter.
            ratingBar.RatingBarChange += ( sender, args ) => { ratingBar.Rating = 0 + ratingBar.Rating; };
        }

        public void Include( Activity act )
        {
            act.Title = act.Title ?? "";
        }

        public void Include( INotifyCollectionChanged changed )
        {
            // The format string names all five properties of NotifyCollectionChangedEventArgs so
            // that each getter is referenced; x is never read.
            changed.CollectionChanged += ( s, e ) => { var x = string.Format( "{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex ); };
        }

        public void Include( ICommand command )
        {
            command.CanExecuteChanged += ( s, e ) =>
            {
                // Both ICommand methods are reached with a null parameter, and Execute runs only
                // after CanExecute returns true.
                if ( command.CanExecute( null ) )
                    command.Execute( null );
            };
        }

        public void Include( INotifyPropertyChanged changed )
        {
            changed.PropertyChanged += ( sender, e ) => { var x = e.PropertyName; };
        }

        public void Include(System.ConsoleColor color)
        {
            Console.Write( "" );
            Console.WriteLine( "" );
            // Overwrites the color parameter, so the value passed in is ignored; the assignments
            // below reference the ForegroundColor setter and six ConsoleColor values.
            color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.ForegroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.ForegroundColor = ConsoleColor.DarkGray;
        }

        public void Include(SQLitePersistentBlobCache cache)
        {
            // Referencing Dispose keeps it on the Akavache SQLite cache type; if this method ran,
            // it would dispose the cache it is given.
            cache.Dispose();
        }
    }
}
