namespace DorteTec.Views.Interfaces
{
    /// <summary>The profile completion page (CompletaRegistrazionePage).</summary>
    public interface IClienteCompletaRegistrazionePageView
    {
    }
}
