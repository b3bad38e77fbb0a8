/*
 * Internal record like ContaAPagar but without ids or network fields; rodada_pagto is nullable.
 */
namespace PriteMex.Models
{
    class ContaAReceber
    {
        public int rodada_vencto { get; set; }
        public int qtde_contas { get; set; }
        public double vr_contas { get; set; }
        public string descricao { get; set; }
        public double valor { get; set; }
        public int? rodada_pagto { get; set; }
    }
}
