// Stand-in for Prism.Services.IPageDialogService (Prism.Forms); the app only injects it.
namespace Prism.Services
{
    public interface IPageDialogService { }

    class PageDialogService : IPageDialogService { }
}
