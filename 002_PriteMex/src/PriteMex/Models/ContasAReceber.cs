/*
 * Groups ContaAReceber items under rodada_vencto, using public fields rather than properties.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    class ContasAReceber
    {
        public int rodada_vencto;
        public List<ContaAReceber> contas_a_receber;
    }
}
