/*
 * Pairs one Funcionario comprador with a list of OfertaProduto.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    class FuncaoCompradorItens
    {
        public Funcionario comprador { get; set; }
        public List<OfertaProduto> itens { get; set; }
    }
}
