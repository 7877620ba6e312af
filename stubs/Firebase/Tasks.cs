// Stand-in for Android.Gms.Tasks: a finished result whose success listeners run on the main thread.
using Android.OS;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result) => Result = result;

        public Java.Lang.Object Result { get; }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            new Handler(Looper.MainLooper).Post(() => listener.OnSuccess(Result));
            return this;
        }
    }
}
