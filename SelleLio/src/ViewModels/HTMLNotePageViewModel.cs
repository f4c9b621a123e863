using System;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// Nearly identical to <see cref="NotePageViewModel"/>, <see cref="HTMLNotePageViewModel"/>
    /// is a view model for the note details page in situations when the content is HTML.
    /// </summary>
    /// <seealso cref="NotePageViewModel"/>
    public class HTMLNotePageViewModel : NotePageViewModel
    {
        /// <summary>
        /// Creates a new <see cref="HTMLNotePageViewModel"/>.
        /// </summary>
        /// <param name="navigationService">The application navigation service.</param>
        /// <param name="dialogService">The application modal dialog service.</param>
        /// <param name="activityLogger">The application activity logger.</param>
        /// <param name="noteService">The patient notes management service.</param>
        /// <param name="userService">The user management service.</param>
        public HTMLNotePageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger,
            INoteService noteService, IUserService userService) : base(navigationService, dialogService, activityLogger, noteService, userService)
        {
        }

        /// <inheritdoc />
        protected override string ProcessNoteContent(string noteContent)
        {
            string contentToReturn = noteContent;

            if (noteContent != null)
            {
                // Only the first "<head>" is matched, and the match is case-sensitive, so "<HEAD>"
                // or "<head lang=...>" gets no viewport tag.
                int index = noteContent.IndexOf("<head>");

                if (index != -1)
                {
                    // The tag goes directly after "<head>" so the page renders at device width and
                    // cannot be zoomed past scale 1. Content without a head element is returned
                    // unchanged.
                    contentToReturn = noteContent.Insert(index + "<head>".Length, "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'>");
                }
            }

            return contentToReturn;
        }
    }
}
