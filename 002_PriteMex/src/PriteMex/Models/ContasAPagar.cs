/*
 * Groups a list of ContaAPagar under one rodada_vencto value.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    class ContasAPagar
    {
        public int rodada_vencto { get; set; }
        public List<ContaAPagar> contas_a_pagar { get; set; }
    }
}
