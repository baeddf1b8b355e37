/*
 * Data shapes for a fiscal note and its items, filled from the web API's JSON; ServiceEcf reads
 * them to print, cancel and list coupons, and only a few fields drive the printed values.
 */
using System;

namespace GarbeVel.ECF.Entities
{
    public class CupomFiscal
    {
        public Int32 IdNotaFiscal { get; set; }
        public String NumCpfCnpj { get; set; }
        public Int32 StatusImpCupom { get; set; }
        /// <summary>
        /// A null value never matches the printer's last coupon number, so such a coupon cannot be
        /// cancelled on the device.
        /// </summary>
        public Int32? NumCupom { get; set; }
        public String NumEquipamento { get; set; }
        public String DscStatusImpCupom { get; set; }
        public DateTime? DataHoraEmissao { get; set; }
        public DateTime DataHoraCriacao { get; set; }
        public String Mensagem { get; set; }
        public String FormaPagto { get; set; }
        public Boolean SimplesNacional { get; set; }
        
        /// <summary>
        /// Utilizado para calcular qualquer fragmento de erro
        /// </summary>
        public Decimal ValorTotalNota { get; set; }

        public String ObsImpostoConsumidor { get; set; }
    }

    public class ItemCupomFiscal
    {
        /// <summary>
        /// Id do Produto no ERP
        /// </summary>
        public Int32 IdProduto { get; set; }
        public String Descricao { get; set; }
        
        /// <summary>
        /// Any value above zero prints the item with a rate flag derived from it, overriding the ST
        /// flag.
        /// </summary>
        public Decimal AliqICMS { get; set; }
        
        /// <summary>
        /// 0 = Inteiro, 1 = Kg, 2 = Litro
        /// </summary>
        public String TipoQtd { get; set; }
        public Decimal QuantAtendida { get; set; }
        public Int32 CasasDecimais { get; set; }
        /// <summary>
        /// Multiplied by the quantity to build the sum compared against ValorTotalNota.
        /// </summary>
        public Decimal ValorLiquido { get; set; }
        /// <summary>
        /// Valor Unitário
        /// </summary>
        public Decimal ValorBruto { get; set; }
        public String TipoDesconto { get; set; }
        public Decimal PercDesconto { get; set; }
        public Boolean ItemComSt { get; set; }
        /// <summary>
        /// Only its first two characters reach the printer, and it must not be null.
        /// </summary>
        public String Unidade { get; set; }
        public Decimal ValorDesconto { get; set; }
        public Decimal ValorAcrescimo { get; set; }
    }
}
