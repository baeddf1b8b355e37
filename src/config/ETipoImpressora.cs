/*
 * Lists the two printer types ServiceFcnImpressao can be constructed with.
 */
namespace GarbeVel.ECF.config
{
    public enum ETipoImpressora
    {
        Bematech,
        Daruma
    }
}
