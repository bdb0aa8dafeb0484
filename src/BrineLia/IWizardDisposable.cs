namespace BrineLia
{
    public interface IWizardDisposable
    {
        bool IsDisposed { get; }
    }
}
