// Stand-in for Prism (not served here): navigation contracts and data (INavigationAware, NavigationContext, NavigationParameters, NavigationResult).
using Prism.Common;

namespace Prism.Regions
{
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public class NavigationParameters : ParametersBase { }

    public class NavigationContext
    {
        public NavigationContext(Uri uri, NavigationParameters navigationParameters)
        {
            Uri = uri;
            Parameters = navigationParameters ?? new NavigationParameters();
        }

        public Uri Uri { get; }
        public NavigationParameters Parameters { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result) { Context = context; Result = result; }
        public NavigationResult(NavigationContext context, Exception error) { Context = context; Error = error; Result = false; }

        public NavigationContext Context { get; }
        public bool? Result { get; }
        public Exception Error { get; }
    }
}
