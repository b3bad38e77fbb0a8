// A plain stand-in of the game's server (not the game): the /bank/ and /imob/ paths and the character's properties.
using Newtonsoft.Json.Linq;
using static PriteMex.GameServer.Json;

namespace PriteMex.GameServer
{
    public static partial class GameServer
    {
        static JObject BankSummary(JObject empresa) => JObject.FromObject(new { qtde_linhas_credito = List(empresa, "linhas_credito").Count, qtde_propostas = List(empresa, "propostas").Count(p => (string)p["status"] == "pendente"), qtde_contratos = List(empresa, "contratos").Count, vr_total_credito = List(empresa, "contratos").Sum(x => (double)x["vr_credito"]), vr_total_contrato = List(empresa, "contratos").Sum(x => (double)x["vr_total_contrato"]), margem_lucro = 0.0, lucro_esperado = List(empresa, "contratos").Sum(x => (double)x["vr_total_contrato"] - (double)x["vr_credito"]) });
        static JObject ImobSummary(RequestContext c, JObject empresa) => JObject.FromObject(new { qtde_captacao = List(empresa, "captacao").Count, qtde_corretagem = List(empresa, "corretagem").Count, qtde_compra = Auctions(c, empresa, false).Count(), qtde_venda = OnSale(empresa).Count(), qtde_disputando = Auctions(c, empresa, true).Count(), vr_total_custo = OnSale(empresa).Sum(a => (double)a["vr_compra"]), vr_total_venda = OnSale(empresa).Sum(a => (double)a["vr_venda"]), margem_lucro = 0.0, lucro_esperado = OnSale(empresa).Sum(a => (double)a["vr_venda"] - (double)a["vr_compra"]) });
        static JObject ImobAssets(JObject empresa) => JObject.FromObject(new { qtde_imoveis = List(empresa, "imoveis").Count(a => (string)a["tipo"] == "I"), qtde_lotes = List(empresa, "imoveis").Count(a => (string)a["tipo"] == "L"), vr_patrimonio = List(empresa, "imoveis").Sum(a => (double)a["vr_compra"]) });
        static IEnumerable<JToken> OnSale(JObject empresa) => List(empresa, "imoveis").Where(a => a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer);
        static IEnumerable<JObject> Auctions(RequestContext c, JObject empresa, bool mine) => c.World["leiloes"].Children<JObject>().Where(l => !mine || List(l, "lances").Any(b => (int)b["id_empresa"] == (int)empresa["id_empresa"])).Select(l => Auction(l, empresa));
        static JObject Auction(JObject leilao, JObject empresa) => Json.Merge(new JObject(((JObject)leilao.DeepClone()).Properties().Where(p => p.Name != "lances")) { ["lances"] = new JArray(List(leilao, "lances").Reverse().Select(b => b.DeepClone())) }, new { vr_ultimo_lance = List(leilao, "lances").Select(b => (double?)b["vr_lance"]).LastOrDefault(), vr_seu_lance = List(leilao, "lances").Where(b => (int)b["id_empresa"] == (int)empresa["id_empresa"]).Select(b => (double?)b["vr_lance"]).LastOrDefault() });
        static IEnumerable<JObject> Search(JArray list, RequestContext c) => list.Children<JObject>().Where(x => (c.PathInt(1) == 0 || (int?)x["rodada"] == c.PathInt(1)) && (string.IsNullOrEmpty((string)c["search"]) || x.ToString().Contains((string)c["search"], StringComparison.OrdinalIgnoreCase)));

        // The applicant as its profile shows it now: rounds, revenue and score from the business's metrics.
        static JObject Solicitante(RequestContext c, JObject proposta)
        {
            var empresa = c.Biz.FirstOrDefault(x => (int)x["id_empresa"] == (int?)proposta["id_empresa_solicitante"]); if (empresa == null) return proposta;
            var metricas = Metricas(c, empresa); return Json.Merge((JObject)proposta.DeepClone(), new { solicitante = new { qtde_rodadas_atividade = metricas["tempo_atividade"], faturamento_rodada = metricas["receita_media"], score_credito = metricas["score_credito"] } });
        }
        static double PercParcelas(IEnumerable<JObject> contratos, string key) => 100.0 * contratos.Sum(x => (int)x[key]) / Math.Max(1, contratos.Sum(x => (int)x["qtde_parcelas"]));

        static void AddBankImob(Dictionary<string, Func<RequestContext, object>> handlers)
        {
            handlers["getBankEmprestimos"] = c => new { ofertas = BankSummary(c.Empresa()) };
            handlers["getBankLinhasCredito"] = handlers["getBankLinhasCreditoCriterios"] = c => new { linhas_credito = List(c.Empresa(), "linhas_credito"), max_linhas_credito = 5 };
            Func<bool, Func<RequestContext, object>> line = isNew => c =>
            {
                var e = c.Empresa(); var l = isNew ? new JObject { ["id_produto_financeiro"] = c.NextId(), ["dbanco"] = e["nome_fantasia"], ["criterios"] = JObject.FromObject(new { score_min = 0, tempo_atividade_min = 0, faturamento_min = 0.0, max_contratos_ativos = 1 }) } : Find(e["linhas_credito"], "id_produto_financeiro", c["id_produto_financeiro"], "linha-invalida");
                if (isNew && List(e, "linhas_credito").Count >= 5) throw new Fail("max-linhas-credito");
                if (c.BodyDouble("min_vr_credito") <= 0 || c.BodyDouble("max_vr_credito") < c.BodyDouble("min_vr_credito") || c.BodyInt("min_qtde_parcelas") <= 0 || c.BodyInt("max_qtde_parcelas") < c.BodyInt("min_qtde_parcelas")) throw new Fail("valor-insuficiente");
                var r = c.Pay(0, e);
                l["dproduto"] = c["nome_linha"]; foreach (var k in new[] { "min_vr_credito", "max_vr_credito", "min_qtde_parcelas", "max_qtde_parcelas", "perc_taxa_parcela" }) l[k] = c[k];
                l["garantia_recebiveis"] = (bool?)c["exige_garantia"] == true || (int?)c["exige_garantia"] == 1 ? 1 : 0;
                if (isNew) List(e, "linhas_credito").Add(l);
                return Json.Merge(r, new { erro_aposentado = false });
            };
            handlers["criarLinhaCreditoEmprestimo"] = line(true); handlers["alterarLinhaCreditoEmprestimo"] = line(false);
            handlers["removerLinhaCreditoEmprestimo"] = c => { var e = c.Empresa(); var l = Find(e["linhas_credito"], "id_produto_financeiro", c["id_produto_financeiro"], "linha-invalida"); var r = c.Pay(0, e); l.Remove(); return r; };
            handlers["setBankLinhasCreditoCriterios"] = c =>
            {
                var e = c.Empresa(); var l = Find(e["linhas_credito"], "id_produto_financeiro", c["id_produto_financeiro"], "linha-invalida"); var r = c.Pay(0, e);
                l["criterios"] = JObject.FromObject(new { score_min = c.BodyInt("score_min"), tempo_atividade_min = c.BodyInt("tempo_atividade_min"), faturamento_min = c.BodyDouble("faturamento_min"), max_contratos_ativos = c.BodyInt("max_contratos_ativos") }); return r;
            };
            handlers["getBankPropostas"] = c => new { propostas = Search(List(c.Empresa(), "propostas"), c).Where(p => (string)p["status"] == "pendente").Select(p => Solicitante(c, p)) };
            handlers["getBankPropostasPorRodada"] = c => new { propostas = List(c.Empresa(), "propostas").Children<JObject>().Where(p => (string)p["status"] == "pendente").GroupBy(p => (int)p["rodada"]).Select(g => new { rodada = g.Key, qtde_propostas = g.Count(), vr_credito_solicitado = g.Sum(p => (double)p["vr_credito"]), vr_lucro_estimado = g.Sum(p => (double)p["vr_total_taxa"]) }) };
            handlers["setBankPropostaStatus"] = c =>
            {
                var e = c.Empresa(); var p = Find(e["propostas"], "id_proposta", c["id_proposta"], "proposta-invalida");
                if ((string)p["status"] != "pendente") throw new Fail("proposta-invalida");
                bool ok = (bool?)c["aprovar"] ?? false; var r = c.Pay(ok ? (double)p["vr_credito"] : 0, e);
                p["status"] = ok ? "aprovada" : "R"; p["motivo_rejeitado"] = ok ? null : c["motivo_rejeitado"];
                var borrower = c.Biz.FirstOrDefault(b => (int)b["id_empresa"] == (int?)p["id_empresa_solicitante"]);
                var sv = borrower == null ? null : List(borrower, "servicos").FirstOrDefault(s => (int?)s["proposta_emprestimo"]?["id_proposta"] == (int)p["id_proposta"]);
                if (sv != null) sv["proposta_emprestimo"] = p.DeepClone();
                if (ok)
                {
                    var k = JObject.FromObject(new { id_contrato = c.NextId(), qtde_parcelas = p["qtde_parcelas"], perc_taxa_parcela = p["perc_taxa_parcela"], vr_credito = p["vr_credito"], vr_total_taxa = p["vr_total_taxa"], vr_total_contrato = p["vr_total_contrato"], vr_parcela = p["vr_parcela"], qtde_parcelas_pagas = 0, qtde_parcelas_pendentes = p["qtde_parcelas"], qtde_parcelas_atraso = 0, dcliente = p["solicitante"]["nome_fantasia"], dbanco = e["nome_fantasia"], garantia_recebiveis = p["garantia_recebiveis"], qtde_rodadas_atraso = 0, finalizado_at = (string)null, rodada = c.World["rodada"], id_empresa_cliente = p["id_empresa_solicitante"] });
                    List(e, "contratos").Add(k);
                    if (borrower != null) { borrower["dinheiro"] = (double)borrower["dinheiro"] + (double)p["vr_credito"]; if (sv is JObject o) { o.Remove("proposta_emprestimo"); Json.Merge(o, new { dservico = "Loan", vr_rodada = k["vr_parcela"], rodadas_restantes = k["qtde_parcelas_pendentes"], contrato_emprestimo = k.DeepClone() }); } }
                }
                return r;
            };
            handlers["getBankContratos"] = c => new { contratos = Search(List(c.Empresa(), "contratos"), c) };
            handlers["getBankContratosPorRodada"] = c => new { contratos = List(c.Empresa(), "contratos").Children<JObject>().GroupBy(p => (int)p["rodada"]).Select(g => new { rodada = g.Key, qtde_contratos = g.Count(), vr_credito_solicitado = g.Sum(p => (double)p["vr_credito"]), vr_lucro_esperado = g.Sum(p => (double)p["vr_total_taxa"]), perc_pago = PercParcelas(g, "qtde_parcelas_pagas"), perc_pendente = PercParcelas(g, "qtde_parcelas_pendentes"), perc_inadimplente = PercParcelas(g, "qtde_parcelas_atraso") }) };
            handlers["cancelarContratoEmprestimo"] = c => { var e = c.Empresa(); var k = Find(e["contratos"], "id_contrato", c["id_contrato"], "contrato-invalido"); var r = c.Pay(0, e); k.Remove(); return r; };

            handlers["getPersonagemPropriedades"] = c => new { propriedades = List(c.CurrentPersonagem, "propriedades").Select(a => Json.Merge((JObject)a.DeepClone(), new { dempresa = List(c.CurrentPersonagem, "empresas").FirstOrDefault(e => (int)e["id_empresa"] == ((int?)a["id_empresa"] ?? 0))?["nome_fantasia"] })) };
            handlers["comprarPropriedadePersonagem"] = c =>
            {
                var seller = c.Chars.FirstOrDefault(p => p != c.Personagem && List(p, "propriedades").Any(a => (int)a["id_ativo"] == c.BodyInt("id_ativo") && a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer));
                var a = seller != null ? Find(seller["propriedades"], "id_ativo", c["id_ativo"]) : Find(c.World["imoveis"], "id_ativo", c["id_ativo"], "imovel-invalido");
                double price = (double?)a["vr_venda"] ?? (double)a["vr_compra"]; var r = c.Pay(price);
                if (seller != null) { a.Remove(); seller["dinheiro"] = (double)seller["dinheiro"] + price; } else { a = (JObject)a.DeepClone(); a["id_ativo"] = c.NextId(); }
                a["vr_compra"] = price; a["vr_venda"] = null; a["dt_venda"] = null; a["estruturas"] ??= c.World["estruturas"].DeepClone(); List(c.CurrentPersonagem, "propriedades").Add(a); return r;
            };
            Func<bool, Func<RequestContext, object>> sale = on => c =>
            {
                var a = Find(c.CurrentPersonagem["propriedades"], "id_ativo", c["id_ativo"], "imovel-invalido"); c.Pay(0);
                a["vr_venda"] = on ? (double?)c["vr_venda"] ?? (double?)a["vr_base"] ?? 0 : null;
                a["dt_venda"] = on ? DateTime.UtcNow.ToString("s") : null;
                return new { turnos = c.CurrentPersonagem["turnos"], ativo = a };
            };
            handlers["setOfertaVendaPropriedadePersonagem"] = sale(true); handlers["removerOfertaVendaPropriedadePersonagem"] = sale(false);

            handlers["getImobOfertas"] = c => new { ofertas = ImobSummary(c, c.Empresa()) };
            handlers["getImobAtivos"] = c => new { ativos = ImobAssets(c.Empresa()) };
            handlers["getImobImoveis"] = c => new { imoveis = List(c.Empresa(), "imoveis") };
            handlers["getImobOfertasVenda"] = c => new { ofertas = OnSale(c.Empresa()) };
            handlers["getImobOfertasCaptacao"] = c => new { ofertas = List(c.Empresa(), "captacao") };
            handlers["getImobOfertasCorretagem"] = c => new { ofertas = List(c.Empresa(), "corretagem").Select(x => Strip((JObject)x)) };
            handlers["getImobOfertasCompra"] = c => new { leiloes = c.BodyInt("propriedades_personagem") == 1 ? c.Chars.SelectMany(p => List(p, "propriedades").Children<JObject>().Where(a => a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer).Select(a => Json.Merge((JObject)a.DeepClone(), new { dvendedor = p["nome"] + " " + p["sobrenome"] }))) : Auctions(c, c.Empresa(), false).Where(l => (int)l["finalizado"] == 0) };
            handlers["getImobOfertasDisputando"] = c => new { leiloes = Auctions(c, c.Empresa(), true) };
            handlers["getImobLeilao"] = c =>
            {
                var l = Find(c.World["leiloes"], "id_leilao", c.PathArgs.Length > 0 ? c.PathInt(0) : c.BodyInt("id_leilao"), "leilao-invalido");
                var e = c.Personagem == null ? null : List(c.CurrentPersonagem, "empresas").Children<JObject>().FirstOrDefault(x => (int)x["id_segmento"] == 3);
                return new { leilao = Auction(l, e ?? new JObject { ["id_empresa"] = 0 }) };
            };
            handlers["setImobLeilaoLance"] = c =>
            {
                var e = c.Empresa(); var l = Find(c.World["leiloes"], "id_leilao", c["id_leilao"], "leilao-invalido"); var v = c.BodyDouble("vr_lance"); var last = List(l, "lances").LastOrDefault();
                if ((int)l["finalizado"] == 1) throw new Fail("leilao-invalido");
                if (last != null && (int)last["id_empresa"] == (int)e["id_empresa"]) return new { turnos = c.CurrentPersonagem["turnos"], erro_mesmo_usuario = 1, erro_max_lance = 0 };
                if (v > 2.5 * ((double?)last?["vr_lance"] ?? (double)l["vr_lance_inicial"])) return new { turnos = c.CurrentPersonagem["turnos"], erro_mesmo_usuario = 0, erro_max_lance = 1 };
                if (v < Math.Max((double)l["vr_lance_inicial"], (double?)last?["vr_lance"] + 0.01 ?? 0)) throw new Fail("lance-invalido");
                c.Pay(0, e); List(l, "lances").Add(JObject.FromObject(new { vr_lance = v, dt_lance = DateTime.UtcNow.ToString("s"), id_empresa = e["id_empresa"], empresa = e["nome_fantasia"] }));
                return new { turnos = c.CurrentPersonagem["turnos"], erro_mesmo_usuario = 0, erro_max_lance = 0 };
            };
            handlers["setImobOfertaCaptacao"] = c =>
            {
                var e = c.Empresa(); var x = Find(e["captacao"], "id_residencia", c["id_residencia"]); var r = c.Pay(0, e);
                if ((bool?)c["avaliar"] != true) x.Remove();
                return Json.Merge(r, new { pontuacao = x["pontuacao"], preco_m2 = x["preco_m2"], preco_sugerido = x["preco_sugerido"] });
            };
            handlers["setImobAceitarCaptacao"] = c =>
            {
                var e = c.Empresa(); var x = Find(e["captacao"], "id_residencia", c["id_residencia"]); var r = c.Pay(0, e); x.Remove();
                // Visitors scheduled for the new brokerage, newest first: one pays the price, the one before finds it too high.
                double pv = (double)x["preco_sugerido"]; var vis = new JArray(new[] { (pv, "The visitor made an offer at the asking price"), (pv * 0.9, "The visitor found the price too high") }.Select(v => JObject.FromObject(new { id_visitacao = c.NextId(), vr_max_compra = v.Item1, comentario = v.Item2, created_at = DateTime.UtcNow.ToString("s") })));
                List(e, "corretagem").Add(Json.Merge((JObject)x.DeepClone(), new { id_corretagem = c.NextId(), vr_venda = pv, qtde_agendamentos = vis.Count, visitacoes = vis })); return r;
            };
            handlers["getImobOfertasCorretagemVisitacoes"] = c => new { visitacoes = List(Find(c.Empresa()["corretagem"], "id_corretagem", c["id_corretagem"], "corretagem-invalida"), "visitacoes") };
            handlers["setImobCorretagemRealizarVisitacao"] = c =>
            {
                var e = c.Empresa(); var b = Find(e["corretagem"], "id_corretagem", c["id_corretagem"], "corretagem-invalida"); var v = Find(b["visitacoes"], "id_visitacao", c["id_visitacao"], "visitacao-invalida");
                bool sold = (double)b["vr_venda"] <= (double)v["vr_max_compra"]; double com = sold ? (double)b["vr_venda"] * (double)b["perc_comissao_imo"] / 100 : 0;
                var r = c.Pay(-com, e); v["dt_visitacao"] = DateTime.UtcNow.ToString("s"); v["feedback_msg"] = v["comentario"];
                if (sold) b.Remove();
                return Json.Merge(r, new { compra_realizada = sold, vr_comissao = com, feedback_msg = v["feedback_msg"] });
            };
            handlers["imobComprarPropriedadePersonagem"] = c =>
            {
                var e = c.Empresa(); var seller = c.Chars.FirstOrDefault(p => List(p, "propriedades").Any(a => (int)a["id_ativo"] == c.BodyInt("id_ativo") && a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer)) ?? throw new Fail("imovel-invalido");
                var a = Find(seller["propriedades"], "id_ativo", c["id_ativo"]); double price = (double)a["vr_venda"]; var r = c.Pay(price, e);
                a.Remove(); seller["dinheiro"] = (double)seller["dinheiro"] + price; a["vr_compra"] = price; a["vr_venda"] = null; a["dimobiliaria"] = e["nome_fantasia"]; List(e, "imoveis").Add(a); return r;
            };
            handlers["setImobOfertaVenda"] = c =>
            {
                var e = c.Empresa(); var a = Find(e["imoveis"], "id_ativo", c["id_ativo"], "imovel-invalido"); var v = (double?)(c["vr_venda"] ?? c["preco_venda"]) ?? 0; double b = (double?)a["vr_base"] ?? (double)a["vr_compra"];
                if (v != 0 && (v < b * 0.5 || v > b * 2)) return new { turnos = c.CurrentPersonagem["turnos"], erro_vr_min = v < b * 0.5 ? b * 0.5 : 0, erro_vr_max = v > b * 2 ? b * 2 : 0 };
                c.Pay(0, e); a["vr_venda"] = v == 0 ? null : v; return new { turnos = c.CurrentPersonagem["turnos"], erro_aposentado = false };
            };
        }
    }
}
