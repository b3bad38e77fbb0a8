/*
 * Data shapes for the company module. ModuloEmpresa sits beside cmodulo and dmodulo and holds one
 * reference per section: info, display, stock, staff, services, structures, finance, real-estate
 * offers and assets, and bank loans. Nothing here decides which sections are filled.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    /// <summary>
    /// A product type with its allowed margin range and the products that belong to it.
    /// </summary>
    class TipoProduto
    {
        public int id_tipo_produto { get; set; }
        public string dtipo_produto { get; set; }
        public double margem_min { get; set; }
        public double margem_max { get; set; }

        public List<Produto> produtos { get; set; }
    } 

    /// <summary>
    /// avaliacao_geral may be null; the two counters report new activities and new alerts, and
    /// config_pagamentos is a real bool, unlike the int flags elsewhere.
    /// </summary>
    class Info
    {
        public string nome_fantasia { get; set; }
        public string segmento_ramo { get; set; }
        public float? avaliacao_geral { get; set; }
        public string status { get; set; }
        public int qtde_novas_atividades { get; set; }
        public int qtde_novos_alertas { get; set; }
        public bool config_pagamentos { get; set; }
        public RedeEmpresa rede { get; set; }
    }

    /// <summary>
    /// Stock totals plus five perc_*_star values, one per star level; id_tipo_produto is nullable.
    /// </summary>
    class Estoque
    {
        public int qtde_produtos { get; set; }
        public int max_produtos { get; set; }
        public float? qualidade_media { get; set; }
        public double vr_total_custo { get; set; }

        public string dtipo_produto { get; set; }
        public int? id_tipo_produto { get; set; }

        public double perc_one_star { get; set; }
        public double perc_two_star { get; set; }
        public double perc_three_star { get; set; }
        public double perc_four_star { get; set; }
        public double perc_five_star { get; set; }
    }

    class ModuloEmpresa
    {
        public string cmodulo { get; set; }
        public string dmodulo { get; set; }
        public Info info { get; set; }
        public Mostruario mostruario { get; set; }
        public Estoque estoque { get; set; }
        public Funcionarios funcionarios { get; set; }
        public Servicos servicos { get; set; }
        public Estruturas estruturas { get; set; }
        public Financeiro financeiro { get; set; }
        public OfertasImobiliarias ofertas_imobiliarias { get; set; }
        public AtivosImobiliarios ativos_imobiliarios { get; set; }
        public BancoEmprestimos bank_emprestimos { get; set; }
    }

    /// <summary>
    /// Margin and expected profit are stored fields; nothing here derives them from the cost and
    /// sale totals.
    /// </summary>
    public class Mostruario
    {
        public int qtde_produtos { get; set; }
        public int max_produtos { get; set; }
        public double vr_total_custo { get; set; }
        public double vr_total_venda { get; set; }
        public double margem_lucro { get; set; }
        public double lucro_esperado { get; set; }
        public float? qualidade_media { get; set; }

        public string dtipo_area_venda { get; set; }
        public int? id_tipo_area_venda { get; set; }
    }
}
