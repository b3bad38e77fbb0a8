/*
 * Plain property classes for the lists and reports the client shows: services, contract totals,
 * staff offers and employees, sales reports and their mail form, messages, and financial history
 * and statement entries. They hold no behaviour; nullable fields mark values that may be absent.
 */
using System;
using System.Collections.Generic;

namespace PriteMex.Models
{
    /// <summary>
    /// A service with a value per round and an optional deposit and cancellation value; it may
    /// carry a loan contract or proposal.
    /// </summary>
    class Servico
    {
        public int id_servico { get; set; }
        public string dservico { get; set; }
        public string resumo { get; set; }
        public string descricao { get; set; }

        public int id_tipo_servico { get; set; }
        public string dtipo_servico { get; set; }

        public double vr_rodada { get; set; }
        public double? vr_sinal { get; set; }
        public double? vr_cancelamento { get; set; }

        /// <summary>
        /// Flags such as prazo_indefinido, is_essencial and is_especial are ints rather than bools,
        /// so checks must compare numbers; rodadas_restantes may be null.
        /// </summary>
        public int prazo_indefinido { get; set; }
        public int? rodadas_restantes { get; set; }

        public int is_essencial { get; set; }
        public int is_especial { get; set; }

        /// <summary>
        /// Both may be null, so a service need not be tied to a company or to an ordem_rede entry.
        /// </summary>
        public int? id_empresa { get; set; }
        public int? ordem_rede { get; set; }

        public string sigla_rede { get; set; }

        public ContratoEmprestimo contrato_emprestimo { get; set; }
        public PropostaEmprestimo proposta_emprestimo { get; set; }
    }

    /// <summary>
    /// One row of the per-type totals that Servicos lists.
    /// </summary>
    public class TipoServico
    {
        public string dtipo_servico { get; set; } // Descrição do tipo de serviço
        public int qtde_contratos { get; set; }   // Quantidade de contratos associados
        public double vr_contratos { get; set; }  // Valor total dos contratos
    }

    class Servicos
    {
        public List<TipoServico> tipos_servico { get; set; }
    }

    /// <summary>
    /// Has the same fields as Funcionario, but is identified by id_oferta instead of
    /// id_funcionario; a change to one class is not carried over to the other.
    /// </summary>
    class OfertaFuncionario
    {
        public int id_oferta { get; set; }
        public string dfuncionario { get; set; }
        public float qualidade { get; set; }
        public double salario { get; set; }
        public double vr_previdencia { get; set; }
        public double vr_fgts { get; set; }
        public double vr_beneficios { get; set; }
        public Cargo cargo { get; set; }
    }

    class Funcionario
    {
        public int id_funcionario { get; set; }
        public string dfuncionario { get; set; }
        public float qualidade { get; set; }
        public double salario { get; set; }
        public double vr_previdencia { get; set; }
        public double vr_fgts { get; set; }
        public double vr_beneficios { get; set; }
        public Cargo cargo { get; set; }
    }

    /// <summary>
    /// Staff summary; qualidade_media is nullable, so it can be absent, for example when there is
    /// no staff.
    /// </summary>
    class Funcionarios
    {
        public int qtde_funcionarios { get; set; }
        public float? qualidade_media { get; set; }
        public int max_funcionarios { get; set; }
    }

    /// <summary>
    /// A sales report for one round. The start and end times are strings while datareg is a
    /// DateTime, and lido and acesso_antecipado are int flags. Three nested lists hold feedback,
    /// sales channels and product summaries.
    /// </summary>
    class RelatorioVenda
    {
        public int id_relatorio { get; set; }
        public int rodada { get; set; }
        public string horario_inicial { get; set; }
        public string horario_final { get; set; }
        public int qtde_produtos_vendidos { get; set; }
        public int qtde_compradores { get; set; }
        public int qtde_visitantes { get; set; }
        public double vr_total_a_vista { get; set; }
        public double vr_total_a_prazo { get; set; }
        public double vr_total_custo { get; set; }
        public double vr_total_venda { get; set; }
        public int lido { get; set; }
        public string nome_fantasia { get; set; }
        public int acesso_antecipado { get; set; }
        public DateTime datareg { get; set; }
        public List<FeedbackRelatorioVendaItem> feedbacks { get; set; }
        public List<CanalVendaRelatorioVendaItem> canais_vendas { get; set; }
        public List<ResumoProduto> resumo_produtos { get; set; }
    }

    /// <summary>
    /// Carries the same totals as RelatorioVenda, keyed by id_email, without the read flag, the
    /// early-access flag or the nested lists.
    /// </summary>
    class EmailRelatorioVenda
    {
        public int id_email { get; set; }
        public int rodada { get; set; }
        public string horario_inicial { get; set; }
        public string horario_final { get; set; }
        public int qtde_produtos_vendidos { get; set; }
        public int qtde_compradores { get; set; }
        public int qtde_visitantes { get; set; }
        public double vr_total_a_vista { get; set; }
        public double vr_total_a_prazo { get; set; }
        public double vr_total_custo { get; set; }
        public double vr_total_venda { get; set; }
        public string nome_fantasia { get; set; }
        public DateTime datareg { get; set; }
    }

    /// <summary>
    /// rodada, id_personagem and id_empresa are nullable, so a message need not belong to a round,
    /// character or company; lido is an int flag.
    /// </summary>
    class Email
    {
        public int id_email { get; set; }
        public int id_tipo_remetente { get; set; }
        public int? rodada { get; set; }
        public string assunto { get; set; }
        public string mensagem { get; set; }
        public string remetente { get; set; }
        public int? id_personagem { get; set; }
        public int? id_empresa { get; set; }
        public int lido { get; set; }
        public DateTime datareg { get; set; }
    }

    /// <summary>
    /// Shares its three fields with ExtratoItem, which also adds tipo and datareg.
    /// </summary>
    public class HistPatrimonioItem
    {
        public int rodada { get; set; }
        public string descricao { get; set; }
        public double valor { get; set; }
    }

    public class ExtratoItem
    {
        public int rodada { get; set; }
        public string descricao { get; set; }
        public double valor { get; set; }
        public string tipo { get; set; }
        public DateTime datareg { get; set; }
    }

    /// <summary>
    /// Wraps the cash-flow statement list; ModuloEmpresa reaches it through its financeiro field.
    /// </summary>
    public class Financeiro
    {
        public List<ExtratoItem> fluxo_caixa { get; set; }
    }
}
