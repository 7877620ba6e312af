// Stand-in for Prism namespaces the app imports but uses nothing from.
namespace Prism.AppModel { static class Imported { } }
namespace Prism.Commands { static class Imported { } }
namespace Prism.Common { static class Imported { } }
namespace Prism.Logging { static class Imported { } }
namespace Prism.Navigation.Xaml { static class Imported { } }
