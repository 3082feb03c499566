namespace MailClient.Presentation.Services;

/// <summary>Uruchamia działanie w wątku interfejsu. ViewModel pracuje w wątkach tła i nie wolno mu
/// dotykać kontrolek wprost — COM kończyłby się wyjątkiem (RPC_E_WRONG_THREAD).</summary>
public interface IUiDispatcher
{
    /// <summary>
    /// Returns nothing, so the caller cannot await the action or see its result.
    /// </summary>
    void Post(Action action);
}
