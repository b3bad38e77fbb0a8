/*
 * Public wrapper around a single list of ExtratoItem named fluxo_caixa.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    public class FinanceiroRede
    {
        public List<ExtratoItem> fluxo_caixa { get; set; }
    }
}
