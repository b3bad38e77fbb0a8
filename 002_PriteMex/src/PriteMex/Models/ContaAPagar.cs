/*
 * Internal record that mixes per-item fields (id, type, value) with aggregate ones (qtde_contas,
 * vr_contas); rodada_pagto and ordem_rede are nullable and stay null when absent.
 */
namespace PriteMex.Models
{
    class ContaAPagar
    {
        public int id_conta { get; set; }
        public int rodada_vencto { get; set; }
        public int qtde_contas { get; set; }
        public double vr_contas { get; set; }
        public int id_tipo_conta { get; set; }
        public string descricao { get; set; }
        public double valor { get; set; }
        public int? rodada_pagto { get; set; }
        public int? ordem_rede { get; set; }
        public string sigla_rede { get; set; }
    }
}
