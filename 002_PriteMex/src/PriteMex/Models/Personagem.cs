/*
 * Core data shapes for the player. Usuario is the session record, with tokens, email, round,
 * early-access and guest flags, and links to the active Personagem, Empresa and rede. Personagem
 * carries money, turns, inventory and the daily ad counters that AdRewardHelper reads to label its
 * dialogs. The remaining classes cover products, activity branches, company sales with
 * instalments, and visits.
 */
using System;
using System.Collections.Generic;

namespace PriteMex.Models
{
    // **********************************
    // * Classes relacionadas ao Empresa*
    // **********************************

    public class Empresa
    {
        public int id_empresa { get; set; } 
        public string nome_fantasia { get; set; }
        public int area_util_total { get; set; }
        public int area_util_construida { get; set; }
        public float? avaliacao_geral { get; set; }
        public int id_regiao { get; set; }
        public string dregiao { get; set; }
        public int id_ramo_atividade { get; set; }
        public string dramo_atividade { get; set; }
        public int id_segmento { get; set; }
        public string dsegmento { get; set; }
        public int qtde_funcionarios { get; set; }
        public double dinheiro { get; set; }
        public double valuation { get; set; }
        public string status_type { get; set; }
        public string status_msg { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless it is later set to null.
        /// </summary>
        public List<InventarioItem> inventario { get; set; } = new List<InventarioItem>();

        public string sigla_rede { get; set; }
    }
    /// <summary>
    /// A plain id and name pair.
    /// </summary>
    class Modalidade
    {
        public int id_modalidade { get; set; }
        public string dmodalidade { get; set; }
    }
    public class Personagem
    {
        public int id_personagem { get; set; }

        public string nome { get; set; }
        public string sobrenome { get; set; }
        public double patrimonio { get; set; }
        public double dinheiro { get; set; }
        public int turnos { get; set; }
        /// <summary>
        /// Like Empresa.inventario, this starts as an empty list.
        /// </summary>
        public List<InventarioItem> inventario { get; set; } = new List<InventarioItem>();
        public string avatar { get; set; }

        /// <summary>
        /// AdRewardHelper uses ad_visto_dia and max_anuncios for the "Turnos" dialog and the _ii
        /// pair for the "Cash" dialog, showing the viewed count plus one against the maximum.
        /// </summary>
        public int ad_visto_dia { get; set; }
        public int ad_visto_dia_ii { get; set; }
        public int max_anuncios { get; set; }
        public int max_anuncios_ii { get; set; }
        public string usuario { get; set; }

        public PersonagemAposentadoria aposentadoria { get; set; }

        public int rank_patrimonio { get; set; }
        public int rank_dinheiro { get; set; }
    }
    /// <summary>
    /// Stock quantities are floats and qtde_area_venda may be null; the margin range is stored next
    /// to the product's own margem_produto and unit cost and sale values.
    /// </summary>
    class Produto
    {
        public int id_produto { get; set; }
        public float qtde_estoque { get; set; }
        public float qtde_mostruario { get; set; }
        public float? qtde_area_venda { get; set; }
        public double vr_un_custo { get; set; } 
        public double vr_un_venda { get; set; }
        public string dproduto { get; set; }
        public float qualidade { get; set; }
        public string nome_foto { get; set; }
        public double margem_min { get; set; }
        public double margem_max { get; set; }
        public double margem_produto { get; set; }
    }

    class RamoAtividade
    {
        public int id_ramo_atividade { get; set; }
        public string dramo_atividade { get; set; }
    }
    /// <summary>
    /// acesso_antecipado and is_guest are int flags; personagem, empresa and rede are the nested
    /// records for the active session.
    /// </summary>
    public class Usuario
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public string email { get; set; }
        public string usuario { get; set; }
        public int rodada { get; set; }

        public int acesso_antecipado { get; set; }
        public int is_guest { get; set; }
        public int qtde_personagens { get; set; }
        public Personagem personagem { get; set; }
        public Empresa empresa { get; set; }
        public RedeEmpresa rede { get; set; }

    }

    /// <summary>
    /// vr_parcela is a float, while most money fields in these models are doubles.
    /// </summary>
    class ParcelaVendaEmpresa
    {
        public int num_parcela { get; set; }
        public float vr_parcela { get; set; }
    }
    /// <summary>
    /// A company sale with float money fields and a list of its instalments.
    /// </summary>
    class VendaEmpresa
    {
        public int id_venda { get; set; }
        public int quantidade { get; set; }
        public float vr_unitario { get; set; }
        public float vr_total { get; set; }
        public string dproduto { get; set; }
        public string nome_foto { get; set; }
        public string dforma_pagto { get; set; }
        public int rodada { get; set; }
        public DateTime datareg { get; set; }

        public List<ParcelaVendaEmpresa> parcelas { get; set; }
    }

    /// <summary>
    /// One visit record: the visitor count for a company in a given round.
    /// </summary>
    class VisitaEmpresa
    {
        public int id_empresa { get; set; }
        public int id_visita { get; set; }
        public int qtde_visitantes { get; set; }
        public int rodada { get; set; }
        public DateTime datareg { get; set; }
    }
}
