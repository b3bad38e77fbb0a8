/*
 * Pairs one Funcionario repositor with a list of OfertaProduto.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    class FuncaoRepositorItens
    {
        public Funcionario repositor { get; set; }
        public List<OfertaProduto> itens { get; set; }
    }
}
