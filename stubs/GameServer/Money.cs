// A plain stand-in of the game's server (not the game): finances, payment methods, services, borrowing and chains.
using Newtonsoft.Json.Linq;
using static PriteMex.GameServer.G;

namespace PriteMex.GameServer
{
    public static partial class GameServer
    {
        static bool Sel(JToken sel, JObject bill) => sel == null || sel.Any(s => s.ToString() == bill["id_tipo_conta"]?.ToString() || s.ToString() == bill["id_conta"]?.ToString());
        static IEnumerable<JObject> ChainBills(C c, JObject r) => c.Units(r).Select((e, i) => (e, i)).SelectMany(x => L(x.e, "contas_a_pagar").Concat(L(x.e, "contas_pagas")).Cast<JObject>().Select(b => G.Merge((JObject)b.DeepClone(), new { ordem_rede = x.i, sigla_rede = x.e["sigla_rede"] ?? r["drede"] })));
        // a bill list by round: every round with a bill, paid or not, and the current round; pagas keeps the paid bills in the lists
        static JArray Rodadas(C c, IEnumerable<JObject> bills, bool pagas) { var l = bills.ToList(); return new(l.Select(b => (int)b["rodada_vencto"]).Append((int)c.W["rodada"]).Distinct().Order().Select(r => new JObject { ["rodada_vencto"] = r, ["contas_a_pagar"] = new JArray(l.Where(b => (int)b["rodada_vencto"] == r && (pagas || b["rodada_pagto"] == null))) })); }
        static IEnumerable<object> Resumo(IEnumerable<JToken> bills) => bills.Where(b => b["rodada_pagto"] == null).GroupBy(b => (int)b["rodada_vencto"]).OrderBy(g => g.Key).Select(g => new { rodada_vencto = g.Key, qtde_contas = g.Count(), vr_contas = g.Sum(b => (double)b["valor"]) });
        static bool SemGerente(C c, JObject rd, int cargo) => !Cargos(c, rd).Any(x => (int)x["id_cargo"] == cargo && x["funcionario"]?.Type == JTokenType.Object);
        static IEnumerable<bool> Assistentes(C c, JObject rd, int cargo) => c.Units(rd).Select(e => L(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == cargo));
        static IEnumerable<JObject> ChainAds(C c, JObject r) => c.Units(r).Select((e, i) => (e, i)).SelectMany(x => L(x.e, "servicos").Children<JObject>().Where(s => (int?)s["id_tipo_servico"] == 2).Select(s => G.Merge((JObject)s.DeepClone(), new { id_empresa = x.e["id_empresa"], ordem_rede = x.i, sigla_rede = x.e["sigla_rede"] ?? r["drede"] })));
        static JObject PayBills(C c, IEnumerable<(JObject e, JObject b)> bills, JObject src)
        {
            var list = bills.ToList(); var r = c.Pay(list.Sum(x => (double)x.b["valor"]), src);
            foreach (var (e, b) in list) { L(e, "contas_pagas").Add(G.Merge((JObject)b.DeepClone(), new { rodada_pagto = c.W["rodada"] })); b.Remove(); }
            return r;
        }

        static void AddMoney(Dictionary<string, Func<C, object>> H)
        {
            H["getEmpresaFinanceiro"] = c => { var e = c.E(); return new { dinheiro = e["dinheiro"], contas_a_pagar = Resumo(L(e, "contas_a_pagar")), contas_a_receber = Resumo(L(e, "contas_a_receber")), fluxo_caixa = L(e, "fluxo_caixa") }; };
            H["getEmpresaContasAPagar"] = c => { var e = c.E(); return new { dinheiro = e["dinheiro"], contas_a_pagar = Rodadas(c, L(e, "contas_a_pagar").Concat(L(e, "contas_pagas")).Cast<JObject>(), true), assistente_financeiro = L(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == 3) }; };
            H["getEmpresaContasAPagarAssistente"] = c => { var e = c.E(); return new { contas_a_pagar = Rodadas(c, L(e, "contas_a_pagar").Concat(L(e, "contas_pagas")).Cast<JObject>(), false) }; };
            H["getEmpresaContasAReceber"] = c => { var e = c.E(); return new { dinheiro = e["dinheiro"], contas_a_receber = Group(L(e, "contas_a_receber").Children<JObject>(), "contas_a_receber") }; };
            H["pagarContaEmpresa"] = c => { var e = c.E(); var r = PayBills(c, [(e, Find(e["contas_a_pagar"], "id_conta", c["id_conta"], "conta-invalida"))], e); return G.Merge(r, new { empresa = Emp(c, e) }); };
            H["pagarTipoContaEmpresaAssistente"] = c => { var e = c.E(); return PayBills(c, L(e, "contas_a_pagar").Children<JObject>().Where(b => (int)b["rodada_vencto"] == c.I("rodada_vencto") && Sel(c["contas_selecionadas"], b)).Select(b => (e, b)), e); };
            H["transferirDinheiroEmpresa"] = c =>
            {
                var e = c.E(); var v = c.V("valor"); bool dep = (string)c["tipo_transferencia"] == "D";
                if (v <= 0 || (double)(dep ? c.Pj : e)["dinheiro"] < v) throw new Fail("valor-insuficiente");
                c.Pay(v, dep ? c.Pj : e); (dep ? e : c.Pj)["dinheiro"] = (double)(dep ? e : c.Pj)["dinheiro"] + v;
                return new { turnos = c.Pj["turnos"], dinheiro_personagem = c.Pj["dinheiro"], dinheiro_empresa = e["dinheiro"] };
            };
            H["getEmpresaSaqueProgramado"] = c => { var e = c.E(); return new { turnos = c.Pj["turnos"], dinheiro = e["dinheiro"], saque_programado = e["saque_programado"] ?? 0, assistente_financeiro = L(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == 3), acesso_antecipado = c.U["acesso_antecipado"] ?? 0 }; };
            H["setEmpresaSaqueProgramado"] = c => { var e = c.E(); c.Pay(0, e); e["saque_programado"] = c.V("vr_saque_programado"); return c.T(e); };

            H["getEmpresaFormasPagtoResumo"] = c => { var e = c.E(); return new { qtde_formas_pagto = L(e, "formas_pagto").Count(f => f["forma_pagto"]?.Type == JTokenType.Object), qtde_caixas = Caixas(e).Count }; };
            H["getEmpresaFormasPagto"] = c => new { formas_pagto = L(c.E(), "formas_pagto") };
            H["searchOfertasFormasPagto"] = c => new { ofertas = c.W["ofertas_formas_pagto"].Where(o => (int)o["id_tipo_produto"] == c.I("id_tipo_produto")) };
            Func<string, Func<C, object>> fp = op => c =>
            {
                var e = c.E(); var of = Find(c.W["ofertas_formas_pagto"], "id_produto_financeiro", c["id_produto_financeiro"]);
                var t = Find(e["formas_pagto"], "id_tipo_produto", of["id_tipo_produto"], "oferta-invalida"); var r = c.Pay(0, e);
                if (op == "x") t["forma_pagto"] = null;
                else { if (op == "c") t["forma_pagto"] = of.DeepClone(); t["forma_pagto"]["qtde_parcelas_atual"] = c.I("qtde_parcelas"); t["forma_pagto"]["perc_juros_parcela"] = c.V("perc_juros_parcela"); }
                return r;
            };
            H["contratarFormasPagto"] = fp("c"); H["atualizarFormaPagto"] = fp("u"); H["cancelarFormaPagto"] = fp("x");
            H["getEmpresaCaixas"] = c => new { caixas = Caixas(c.E()) };

            H["getEmpresaServicos"] = c => { var e = c.E(); return new { servicos = L(e, "servicos"), assistente_marketing = L(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == 4) }; };
            H["searchOfertasServico"] = c => new { servicos = c.W["servicos"], max_prazo = 12 };
            H["contratarServico"] = c =>
            {
                var e = c.E(); var of = Find(c.W["servicos"], "id_servico", c["id_servico"]); var n = c.I("rodadas");
                if (n < 0 || n > 12) throw new Fail("prazo-invalido");
                var r = c.Pay((double?)of["vr_sinal"] ?? (double)of["vr_rodada"], e);
                var s = (JObject)of.DeepClone(); s["id_servico"] = c.Id(); s["id_oferta"] = of["id_servico"]; s["rodadas_restantes"] = n; s["prazo_indefinido"] = n == 0 ? 1 : 0; s["id_empresa"] = e["id_empresa"];
                L(e, "servicos").Add(s); return r;
            };
            H["cancelarServico"] = c => { var e = c.E(); var s = Find(e["servicos"], "id_servico", c["id_servico"], "servico-invalido"); var r = c.Pay((double?)s["vr_cancelamento"] ?? 0, e); s.Remove(); return r; };
            H["getEmpresaPublicidadesAssistente"] = c => new { servicos = L(c.E(), "servicos").Where(s => (int?)s["id_tipo_servico"] == 2).Select(s => G.Merge((JObject)s.DeepClone(), new { vr_sinal = Renewal(s) })) };
            H["pagarPublicidadesEmpresaAssistente"] = c =>
            {
                var e = c.E(); var ss = L(e, "servicos").Where(s => (int?)s["id_tipo_servico"] == 2 && L(c.B, "servicos_selecionados").Any(i => (int)i == (int)s["id_servico"])).ToList();
                var r = c.Pay(ss.Sum(Renewal), e); ss.ForEach(s => s["rodadas_restantes"] = ((int?)s["rodadas_restantes"] ?? 0) + 1); return r;
            };

            H["searchOfertasEmprestimo"] = c =>
            {
                var e = c.E(); var rec = L(e, "contas_a_receber").Sum(x => (double)x["valor"]); var com = L(e, "servicos").Where(s => s["contrato_emprestimo"]?.Type == JTokenType.Object).Sum(s => (double)s["contrato_emprestimo"]["vr_total_contrato"]);
                return new { ofertas = c.Biz.Where(b => b != e).SelectMany(b => L(b, "linhas_credito").Children<JObject>().Select(l => G.Merge((JObject)l.DeepClone(), new { dbanco = b["nome_fantasia"] }))), score_credito = Metricas(c, e)["score_credito"], contas_a_receber = rec, vr_comprometido = com, vr_disponivel = Math.Max(0, rec - com) };
            };
            H["criarPropostaEmprestimo"] = c =>
            {
                var e = c.E(); var bank = c.Biz.First(b => L(b, "linhas_credito").Any(l => (int)l["id_produto_financeiro"] == c.I("id_produto_financeiro")));
                var l = Find(bank["linhas_credito"], "id_produto_financeiro", c["id_produto_financeiro"]); double v = c.V("vr_credito"); int n = c.I("qtde_rodadas");
                if (v < (double)l["min_vr_credito"] || v > (double)l["max_vr_credito"]) throw new Fail("valor-insuficiente");
                if (n < (int)l["min_qtde_parcelas"] || n > (int)l["max_qtde_parcelas"]) throw new Fail("prazo-invalido");
                if (c.I("garantia_recebiveis") == 1 && L(e, "contas_a_receber").Sum(x => (double)x["valor"]) < v) throw new Fail("recebiveis-insuficientes");
                var r = c.Pay(0, e); var m = Metricas(c, e); double tx = (double)l["perc_taxa_parcela"], total = v * (1 + tx / 100 * n);
                var p = JObject.FromObject(new { id_proposta = c.Id(), qtde_parcelas = n, perc_taxa_parcela = tx, vr_credito = v, vr_total_taxa = total - v, vr_total_contrato = total, vr_parcela = total / n, status = "pendente", motivo_rejeitado = (string)null, dbanco = bank["nome_fantasia"], nome_foto = "bank", garantia_recebiveis = c.I("garantia_recebiveis"), rodada = c.W["rodada"], id_empresa_solicitante = e["id_empresa"], solicitante = new { nome_fantasia = e["nome_fantasia"], ramo_atividade = e["dramo_atividade"], qtde_rodadas_atividade = m["tempo_atividade"], faturamento_rodada = m["receita_media"], score_credito = m["score_credito"], qtde_contratos_ativos = 0 } });
                L(bank, "propostas").Add(p);
                L(e, "servicos").Add(JObject.FromObject(new { id_servico = c.Id(), dservico = "Loan proposal", dtipo_servico = "Loans", id_tipo_servico = 3, vr_rodada = 0.0, prazo_indefinido = 0, is_essencial = 0, is_especial = 1, id_empresa = e["id_empresa"], proposta_emprestimo = p }));
                return r;
            };
            H["cancelarPropostaEmprestimo"] = c =>
            {
                var e = c.E(); L(e, "servicos").FirstOrDefault(s => (int?)s["proposta_emprestimo"]?["id_proposta"] == c.I("id_proposta"))?.Remove();
                c.Biz.SelectMany(b => L(b, "propostas")).FirstOrDefault(p => (int)p["id_proposta"] == c.I("id_proposta"))?.Remove(); return new { };
            };

            H["criarRedeEmpresas"] = c =>
            {
                var nome = ((string)c["nome_rede"] ?? "").Trim(); if (nome == "") throw new Fail("nome-invalido");
                if (c.Chars.SelectMany(p => L(p, "redes")).Any(r => (string)r["drede"] == nome)) throw new Fail("nome-rede-existe");
                var ids = L(c.B, "id_empresas").Select(i => (int)i).ToList(); var es = Unchained(c).Where(e => ids.Contains((int)e["id_empresa"])).ToList();
                if (es.Count == 0 || es.Count != ids.Count || es.Select(e => (int)e["id_ramo_atividade"]).Distinct().Count() > 1) throw new Fail("rede-invalida");
                var r = c.Pay(0); var rd = new JObject { ["id_rede"] = c.Id(), ["drede"] = nome, ["id_ramo_atividade"] = es[0]["id_ramo_atividade"], ["dramo_atividade"] = es[0]["dramo_atividade"], ["dinheiro"] = 0.0, ["empresas_ids"] = new JArray(ids) };
                L(c.Pj, "redes").Add(rd); Sigla(rd, c); return r;
            };
            H["adicionarNegocioRedeEmpresa"] = c =>
            {
                var rd = c.R(); var e = Unchained(c).FirstOrDefault(e => (int)e["id_empresa"] == c.I("id_empresa")) ?? throw new Fail("empresa-invalida");
                if ((int)e["id_ramo_atividade"] != (int)rd["id_ramo_atividade"]) throw new Fail("rede-invalida");
                var r = c.Pay(0); ((JArray)rd["empresas_ids"]).Add(e["id_empresa"]); Sigla(rd, c); return r;
            };
            H["getRedeModulos"] = c =>
            {
                var rd = c.R(); var us = c.Units(rd).ToList();
                var mods = new object[] {
                    new { cmodulo = "info", dmodulo = "Chain", info = new { drede = rd["drede"], segmento_ramo = rd["dramo_atividade"], avaliacao_geral = us.Select(e => (double?)e["avaliacao_geral"] ?? 0).DefaultIfEmpty(0).Average(), qtde_novas_atividades = us.Sum(e => L(e, "atividades").Count(a => (int?)a["lido"] != 1)) } },
                    new { cmodulo = "funcionarios", dmodulo = "Employees", funcionarios = new { qtde_funcionarios = Cargos(c, rd).Count(x => x["funcionario"]?.Type == JTokenType.Object), qualidade_media = 0.0, max_funcionarios = ((JArray)c.W["cargos_rede"]).Count } },
                    new { cmodulo = "financeiro", dmodulo = "Finances", financeiro = new { fluxo_caixa = L(rd, "fluxo_caixa") } } };
                return new { modulos = mods, dinheiro = rd["dinheiro"], rodada = c.W["rodada"], turnos = c.Pj["turnos"], acesso_antecipado = c.U["acesso_antecipado"] ?? 0 };
            };
            H["getRedeEmpresasFinanceiro"] = c => { var rd = c.R(); return new { dinheiro = rd["dinheiro"], contas_a_pagar = Resumo(ChainBills(c, rd)) }; };
            H["getRedeEmpresasContasAPagar"] = c => { var rd = c.R(); return new { dinheiro = rd["dinheiro"], contas_a_pagar = Rodadas(c, ChainBills(c, rd), true), assistente_financeiro = !SemGerente(c, rd, 1) }; };
            H["getRedeEmpresasContasAPagarAssistente"] = c => new { contas_a_pagar = Rodadas(c, ChainBills(c, c.R()), false) };
            H["getRedeEmpresasContasAPagarGerente"] = c => { var rd = c.R(); return new { contas_a_pagar = Rodadas(c, ChainBills(c, rd), false), gerente_pg_atrasado = SemGerente(c, rd, 1), assistentes = Assistentes(c, rd, 3) }; };
            H["getRedeEmpresasContasAReceberGerente"] = c => { var rd = c.R(); return new { contas_a_receber = Group(c.Units(rd).SelectMany(e => L(e, "contas_a_receber").Children<JObject>()), "contas_a_receber"), gerente_pg_atrasado = SemGerente(c, rd, 1), assistentes = Assistentes(c, rd, 3) }; };
            H["pagarContaRedeEmpresas"] = c =>
            {
                var rd = c.R(); var e = c.Units(rd).FirstOrDefault(e => L(e, "contas_a_pagar").Any(b => (int)b["id_conta"] == c.I("conta"))) ?? throw new Fail("conta-invalida");
                var r = PayBills(c, [(e, Find(e["contas_a_pagar"], "id_conta", c["conta"]))], rd); return G.Merge(r, new { rede = Rede(c, rd) });
            };
            H["pagarTipoContaRedeEmpresasAssistente"] = H["pagarTipoContaRedeEmpresasGerente"] = c => { var rd = c.R(); return PayBills(c, c.Units(rd).SelectMany((e, i) => L(e, "contas_a_pagar").Children<JObject>().Where(b => (int)b["rodada_vencto"] == c.I("rodada_vencto") && (Sel(c["contas_selecionadas"], b) || c["contas_selecionadas"].Any(s => s.ToString() == b["id_tipo_conta"] + "-" + i))).Select(b => (e, b))).ToList(), rd); };
            H["getRedeEmpresasPublicidadesGerente"] = c => { var rd = c.R(); return new { servicos = ChainAds(c, rd), gerente_pg_atrasado = SemGerente(c, rd, 2), assistentes = Assistentes(c, rd, 4) }; };
            H["pagarPublicidadesRedeEmpresasGerente"] = c =>
            {
                var rd = c.R(); var sel = L(c.B, "servicos_selecionados").Select(k => (string)(k is JObject ? k["Key"] : k)).ToList();
                var ss = c.Units(rd).SelectMany(e => L(e, "servicos").Where(s => (int?)s["id_tipo_servico"] == 2 && sel.Contains(s["id_servico"].ToString()))).ToList();
                var r = c.Pay(ss.Sum(s => (double?)s["vr_sinal"] ?? 0), rd); ss.ForEach(s => s["rodadas_restantes"] = ((int?)s["rodadas_restantes"] ?? 0) + 1); return r;
            };
            H["transferirDinheiroRedeEmpresas"] = c =>
            {
                var rd = c.R(); var v = c.V("valor"); if (v <= 0) throw new Fail("valor-insuficiente");
                bool dep = (string)c["tipo_transferencia"] == "D"; c.Pay(v, dep ? c.Pj : rd); (dep ? rd : c.Pj)["dinheiro"] = (double)(dep ? rd : c.Pj)["dinheiro"] + v;
                return new { turnos = c.Pj["turnos"], dinheiro_personagem = c.Pj["dinheiro"], dinheiro_rede = rd["dinheiro"] };
            };
            H["getRedeEmpresasSaldosUnidades"] = c => { var rd = c.R(); return new { turnos = c.Pj["turnos"], dinheiro = rd["dinheiro"], saldos = c.Units(rd).Select((e, i) => new { ordem_rede = i, sigla_rede = e["sigla_rede"], dinheiro = e["dinheiro"] }) }; };
            H["transferirDinheiroRedeEmpresasUnidades"] = c =>
            {
                var rd = c.R(); var v = c.V("valor"); var us = c.Units(rd).Where((e, i) => L(c.B, "unidades").Any(u => (int)u == i || (int)u == (int)e["id_empresa"])).ToList();
                if (v <= 0 || us.Count == 0 || us.Any(e => (double)e["dinheiro"] < v)) throw new Fail("valor-insuficiente");
                c.Pay(0, rd); us.ForEach(e => e["dinheiro"] = (double)e["dinheiro"] - v); rd["dinheiro"] = (double)rd["dinheiro"] + v * us.Count; return new { };
            };
            H["getRedeCargosFuncionarios"] = c => new { cargos = Cargos(c, c.R()) };
            H["searchOfertasRedeFuncionarios"] = c => new { ofertas = c.W["ofertas_funcionario_rede"].Where(o => o["cargo"]["id_cargo"].ToString() == Find(c.W["cargos_rede"], "id_cargo", c["cargo"], "cargo-invalido")["id_cargo"].ToString()) };
            H["contratarFuncionarioRede"] = c =>
            {
                var rd = c.R(); var of = Find(c.W["ofertas_funcionario_rede"], "id_oferta", c["id_oferta"]); var cg = Cargos(c, rd).FirstOrDefault(x => (int)x["id_cargo"] == (int)of["cargo"]["id_cargo"] && x["funcionario"]?.Type != JTokenType.Object) ?? throw new Fail("oferta-invalida");
                var r = c.Pay((double)of["salario"] + (double)of["vr_previdencia"] + (double)of["vr_fgts"] + (double)of["vr_beneficios"], rd);
                var f = (JObject)of.DeepClone(); f.Remove("id_oferta"); f.AddFirst(new JProperty("id_funcionario", c.Id())); f["cargo"] = Strip((JObject)cg); cg["funcionario"] = f; return r;
            };
            H["demitirFuncionarioRede"] = c => { var rd = c.R(); var cg = Cargos(c, rd).FirstOrDefault(x => (int?)x["funcionario"]?["id_funcionario"] == c.I("id_funcionario")) ?? throw new Fail("funcionario-invalido"); var r = c.Pay(0); cg["funcionario"] = null; return r; };
        }

        static double Renewal(JToken s) => (double?)s["vr_sinal"] ?? (double)s["vr_rodada"]; // an ad renews at its down payment, else one round
        // the checkouts of the structure's level, each run by a cashier in hiring order; a cashier takes 4 payments an hour per point of quality
        static JArray Caixas(JObject e) { var fs = L(e, "funcionarios").Where(f => (int?)f["cargo"]?["id_cargo"] == 5).ToList(); return JArray.FromObject(Enumerable.Range(0, (int?)L(e, "estruturas").FirstOrDefault(s => (string)s["cod_estrutura"] == "caixas")?["capacidade"] ?? 0).Select(i => new { num_caixa = i + 1, doperador = i < fs.Count ? (string)fs[i]["dfuncionario"] : null, dstatus = i < fs.Count ? "Operating" : "Closed", is_operating = i < fs.Count, capacidade = i < fs.Count ? (int)(4 * (double)fs[i]["qualidade"]) : 0 })); }
        static JArray Cargos(C c, JObject rd) => (JArray)(rd["cargos"] ??= c.W["cargos_rede"].DeepClone());
        static void Sigla(JObject rd, C c) { int i = 0; foreach (var e in c.Units(rd)) e["sigla_rede"] = ((string)rd["drede"]).ToUpper()[..Math.Min(3, ((string)rd["drede"]).Length)] + "-" + ++i; }
    }
}
