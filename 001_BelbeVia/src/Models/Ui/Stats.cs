using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    /// <summary>
    /// Counts shown on a card. Likes and Comments change after the user acts, so only they raise
    /// change notifications.
    /// </summary>
    public class Stats : BindableBase
    {
        int _comments;
        int _likes;

        public int ChallengesAccepted { get; set; }
        public int Views { get; set; }

        public int Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        public int Likes
        {
            get { return _likes; }
            set { SetProperty(ref _likes, value); }
        }
    }
}
