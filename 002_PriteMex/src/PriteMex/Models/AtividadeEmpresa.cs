/*
 * Internal data holder that links one activity record to nested Funcionario, VisitaEmpresa,
 * VendaEmpresa, CorretagemImo and PropostaEmprestimo objects, any of which may be null.
 */
using System;

namespace PriteMex.Models
{
    class AtividadeEmpresa
    {
        public int id_atividade { get; set; }
        public string datividade { get; set; }
        public int rodada { get; set; }
        public Funcionario funcionario { get; set; }
        public VisitaEmpresa visita { get; set; }
        public VendaEmpresa venda { get; set; }
        public CorretagemImo corretagem { get; set; }
        public PropostaEmprestimo emprestimo { get; set; }
        public int lido { get; set; }
        public DateTime datareg { get; set; }
    }
}
