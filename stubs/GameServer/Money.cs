// A plain stand-in of the game's server (not the game): finances, payment methods, services, borrowing and chains.
using Newtonsoft.Json.Linq;
using static PriteMex.GameServer.Json;

namespace PriteMex.GameServer
{
    public static partial class GameServer
    {
        static bool Selecionada(JToken selecionadas, JObject bill) => selecionadas == null || selecionadas.Any(s => s.ToString() == bill["id_tipo_conta"]?.ToString() || s.ToString() == bill["id_conta"]?.ToString());
        static IEnumerable<JObject> ChainBills(RequestContext c, JObject rede) => c.Units(rede).Select((e, i) => (e, i)).SelectMany(x => List(x.e, "contas_a_pagar").Concat(List(x.e, "contas_pagas")).Cast<JObject>().Select(b => Json.Merge((JObject)b.DeepClone(), new { ordem_rede = x.i, sigla_rede = x.e["sigla_rede"] ?? rede["drede"] })));
        // a bill list by round: every round with a bill, paid or not, and the current round; pagas keeps the paid bills in the lists
        static JArray Rodadas(RequestContext c, IEnumerable<JObject> bills, bool pagas) { var list = bills.ToList(); return new(list.Select(b => (int)b["rodada_vencto"]).Append((int)c.World["rodada"]).Distinct().Order().Select(r => new JObject { ["rodada_vencto"] = r, ["contas_a_pagar"] = new JArray(list.Where(b => (int)b["rodada_vencto"] == r && (pagas || b["rodada_pagto"] == null))) })); }
        static IEnumerable<object> Resumo(IEnumerable<JToken> bills) => bills.Where(b => b["rodada_pagto"] == null).GroupBy(b => (int)b["rodada_vencto"]).OrderBy(g => g.Key).Select(g => new { rodada_vencto = g.Key, qtde_contas = g.Count(), vr_contas = g.Sum(b => (double)b["valor"]) });
        static bool SemGerente(RequestContext c, JObject rede, int cargo) => !Cargos(c, rede).Any(x => (int)x["id_cargo"] == cargo && x["funcionario"]?.Type == JTokenType.Object);
        static IEnumerable<bool> Assistentes(RequestContext c, JObject rede, int cargo) => c.Units(rede).Select(e => List(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == cargo));
        static IEnumerable<JObject> ChainAds(RequestContext c, JObject rede) => c.Units(rede).Select((e, i) => (e, i)).SelectMany(x => List(x.e, "servicos").Children<JObject>().Where(s => (int?)s["id_tipo_servico"] == 2).Select(s => Json.Merge((JObject)s.DeepClone(), new { id_empresa = x.e["id_empresa"], ordem_rede = x.i, sigla_rede = x.e["sigla_rede"] ?? rede["drede"] })));
        static JObject PayBills(RequestContext c, IEnumerable<(JObject e, JObject b)> bills, JObject src)
        {
            var list = bills.ToList(); var r = c.Pay(list.Sum(x => (double)x.b["valor"]), src);
            foreach (var (e, b) in list) { List(e, "contas_pagas").Add(Json.Merge((JObject)b.DeepClone(), new { rodada_pagto = c.World["rodada"] })); b.Remove(); }
            return r;
        }

        static void AddMoney(Dictionary<string, Func<RequestContext, object>> handlers)
        {
            handlers["getEmpresaFinanceiro"] = c => { var e = c.Empresa(); return new { dinheiro = e["dinheiro"], contas_a_pagar = Resumo(List(e, "contas_a_pagar")), contas_a_receber = Resumo(List(e, "contas_a_receber")), fluxo_caixa = List(e, "fluxo_caixa") }; };
            handlers["getEmpresaContasAPagar"] = c => { var e = c.Empresa(); return new { dinheiro = e["dinheiro"], contas_a_pagar = Rodadas(c, List(e, "contas_a_pagar").Concat(List(e, "contas_pagas")).Cast<JObject>(), true), assistente_financeiro = List(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == 3) }; };
            handlers["getEmpresaContasAPagarAssistente"] = c => { var e = c.Empresa(); return new { contas_a_pagar = Rodadas(c, List(e, "contas_a_pagar").Concat(List(e, "contas_pagas")).Cast<JObject>(), false) }; };
            handlers["getEmpresaContasAReceber"] = c => { var e = c.Empresa(); return new { dinheiro = e["dinheiro"], contas_a_receber = Group(List(e, "contas_a_receber").Children<JObject>(), "contas_a_receber") }; };
            handlers["pagarContaEmpresa"] = c => { var e = c.Empresa(); var r = PayBills(c, [(e, Find(e["contas_a_pagar"], "id_conta", c["id_conta"], "conta-invalida"))], e); return Json.Merge(r, new { empresa = EmpresaJson(c, e) }); };
            handlers["pagarTipoContaEmpresaAssistente"] = c => { var e = c.Empresa(); return PayBills(c, List(e, "contas_a_pagar").Children<JObject>().Where(b => (int)b["rodada_vencto"] == c.BodyInt("rodada_vencto") && Selecionada(c["contas_selecionadas"], b)).Select(b => (e, b)), e); };
            handlers["transferirDinheiroEmpresa"] = c =>
            {
                var e = c.Empresa(); var v = c.BodyDouble("valor"); bool dep = (string)c["tipo_transferencia"] == "D";
                if (v <= 0 || (double)(dep ? c.CurrentPersonagem : e)["dinheiro"] < v) throw new Fail("valor-insuficiente");
                c.Pay(v, dep ? c.CurrentPersonagem : e); (dep ? e : c.CurrentPersonagem)["dinheiro"] = (double)(dep ? e : c.CurrentPersonagem)["dinheiro"] + v;
                return new { turnos = c.CurrentPersonagem["turnos"], dinheiro_personagem = c.CurrentPersonagem["dinheiro"], dinheiro_empresa = e["dinheiro"] };
            };
            handlers["getEmpresaSaqueProgramado"] = c => { var e = c.Empresa(); return new { turnos = c.CurrentPersonagem["turnos"], dinheiro = e["dinheiro"], saque_programado = e["saque_programado"] ?? 0, assistente_financeiro = List(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == 3), acesso_antecipado = c.User["acesso_antecipado"] ?? 0 }; };
            handlers["setEmpresaSaqueProgramado"] = c => { var e = c.Empresa(); c.Pay(0, e); e["saque_programado"] = c.BodyDouble("vr_saque_programado"); return c.TurnsAndMoney(e); };

            handlers["getEmpresaFormasPagtoResumo"] = c => { var e = c.Empresa(); return new { qtde_formas_pagto = List(e, "formas_pagto").Count(f => f["forma_pagto"]?.Type == JTokenType.Object), qtde_caixas = Caixas(e).Count }; };
            handlers["getEmpresaFormasPagto"] = c => new { formas_pagto = List(c.Empresa(), "formas_pagto") };
            handlers["searchOfertasFormasPagto"] = c => new { ofertas = c.World["ofertas_formas_pagto"].Where(o => (int)o["id_tipo_produto"] == c.BodyInt("id_tipo_produto")) };
            Func<string, Func<RequestContext, object>> formaPagto = op => c =>
            {
                var e = c.Empresa(); var of = Find(c.World["ofertas_formas_pagto"], "id_produto_financeiro", c["id_produto_financeiro"]);
                var t = Find(e["formas_pagto"], "id_tipo_produto", of["id_tipo_produto"], "oferta-invalida"); var r = c.Pay(0, e);
                if (op == "x") t["forma_pagto"] = null;
                else { if (op == "c") t["forma_pagto"] = of.DeepClone(); t["forma_pagto"]["qtde_parcelas_atual"] = c.BodyInt("qtde_parcelas"); t["forma_pagto"]["perc_juros_parcela"] = c.BodyDouble("perc_juros_parcela"); }
                return r;
            };
            handlers["contratarFormasPagto"] = formaPagto("c"); handlers["atualizarFormaPagto"] = formaPagto("u"); handlers["cancelarFormaPagto"] = formaPagto("x");
            handlers["getEmpresaCaixas"] = c => new { caixas = Caixas(c.Empresa()) };

            handlers["getEmpresaServicos"] = c => { var e = c.Empresa(); return new { servicos = List(e, "servicos"), assistente_marketing = List(e, "funcionarios").Any(f => (int?)f["cargo"]?["id_cargo"] == 4) }; };
            handlers["searchOfertasServico"] = c => new { servicos = c.World["servicos"], max_prazo = 12 };
            handlers["contratarServico"] = c =>
            {
                var e = c.Empresa(); var of = Find(c.World["servicos"], "id_servico", c["id_servico"]); var n = c.BodyInt("rodadas");
                if (n < 0 || n > 12) throw new Fail("prazo-invalido");
                var r = c.Pay((double?)of["vr_sinal"] ?? (double)of["vr_rodada"], e);
                var s = (JObject)of.DeepClone(); s["id_servico"] = c.NextId(); s["id_oferta"] = of["id_servico"]; s["rodadas_restantes"] = n; s["prazo_indefinido"] = n == 0 ? 1 : 0; s["id_empresa"] = e["id_empresa"];
                List(e, "servicos").Add(s); return r;
            };
            handlers["cancelarServico"] = c => { var e = c.Empresa(); var s = Find(e["servicos"], "id_servico", c["id_servico"], "servico-invalido"); var r = c.Pay((double?)s["vr_cancelamento"] ?? 0, e); s.Remove(); return r; };
            handlers["getEmpresaPublicidadesAssistente"] = c => new { servicos = List(c.Empresa(), "servicos").Where(s => (int?)s["id_tipo_servico"] == 2).Select(s => Json.Merge((JObject)s.DeepClone(), new { vr_sinal = Renewal(s) })) };
            handlers["pagarPublicidadesEmpresaAssistente"] = c =>
            {
                var e = c.Empresa(); var ss = List(e, "servicos").Where(s => (int?)s["id_tipo_servico"] == 2 && List(c.Body, "servicos_selecionados").Any(i => (int)i == (int)s["id_servico"])).ToList();
                var r = c.Pay(ss.Sum(Renewal), e); ss.ForEach(s => s["rodadas_restantes"] = ((int?)s["rodadas_restantes"] ?? 0) + 1); return r;
            };

            handlers["searchOfertasEmprestimo"] = c =>
            {
                var e = c.Empresa(); var rec = List(e, "contas_a_receber").Sum(x => (double)x["valor"]); var com = List(e, "servicos").Where(s => s["contrato_emprestimo"]?.Type == JTokenType.Object).Sum(s => (double)s["contrato_emprestimo"]["vr_total_contrato"]);
                return new { ofertas = c.Biz.Where(b => b != e).SelectMany(b => List(b, "linhas_credito").Children<JObject>().Select(l => Json.Merge((JObject)l.DeepClone(), new { dbanco = b["nome_fantasia"] }))), score_credito = Metricas(c, e)["score_credito"], contas_a_receber = rec, vr_comprometido = com, vr_disponivel = Math.Max(0, rec - com) };
            };
            handlers["criarPropostaEmprestimo"] = c =>
            {
                var e = c.Empresa(); var bank = c.Biz.First(b => List(b, "linhas_credito").Any(l => (int)l["id_produto_financeiro"] == c.BodyInt("id_produto_financeiro")));
                var l = Find(bank["linhas_credito"], "id_produto_financeiro", c["id_produto_financeiro"]); double v = c.BodyDouble("vr_credito"); int n = c.BodyInt("qtde_rodadas");
                if (v < (double)l["min_vr_credito"] || v > (double)l["max_vr_credito"]) throw new Fail("valor-insuficiente");
                if (n < (int)l["min_qtde_parcelas"] || n > (int)l["max_qtde_parcelas"]) throw new Fail("prazo-invalido");
                if (c.BodyInt("garantia_recebiveis") == 1 && List(e, "contas_a_receber").Sum(x => (double)x["valor"]) < v) throw new Fail("recebiveis-insuficientes");
                var r = c.Pay(0, e); var m = Metricas(c, e); double tx = (double)l["perc_taxa_parcela"], total = v * (1 + tx / 100 * n);
                var p = JObject.FromObject(new { id_proposta = c.NextId(), qtde_parcelas = n, perc_taxa_parcela = tx, vr_credito = v, vr_total_taxa = total - v, vr_total_contrato = total, vr_parcela = total / n, status = "pendente", motivo_rejeitado = (string)null, dbanco = bank["nome_fantasia"], nome_foto = "bank", garantia_recebiveis = c.BodyInt("garantia_recebiveis"), rodada = c.World["rodada"], id_empresa_solicitante = e["id_empresa"], solicitante = new { nome_fantasia = e["nome_fantasia"], ramo_atividade = e["dramo_atividade"], qtde_rodadas_atividade = m["tempo_atividade"], faturamento_rodada = m["receita_media"], score_credito = m["score_credito"], qtde_contratos_ativos = 0 } });
                List(bank, "propostas").Add(p);
                List(e, "servicos").Add(JObject.FromObject(new { id_servico = c.NextId(), dservico = "Loan proposal", dtipo_servico = "Loans", id_tipo_servico = 3, vr_rodada = 0.0, prazo_indefinido = 0, is_essencial = 0, is_especial = 1, id_empresa = e["id_empresa"], proposta_emprestimo = p }));
                return r;
            };
            handlers["cancelarPropostaEmprestimo"] = c =>
            {
                var e = c.Empresa(); List(e, "servicos").FirstOrDefault(s => (int?)s["proposta_emprestimo"]?["id_proposta"] == c.BodyInt("id_proposta"))?.Remove();
                c.Biz.SelectMany(b => List(b, "propostas")).FirstOrDefault(p => (int)p["id_proposta"] == c.BodyInt("id_proposta"))?.Remove(); return new { };
            };

            handlers["criarRedeEmpresas"] = c =>
            {
                var nome = ((string)c["nome_rede"] ?? "").Trim(); if (nome == "") throw new Fail("nome-invalido");
                if (c.Chars.SelectMany(p => List(p, "redes")).Any(r => (string)r["drede"] == nome)) throw new Fail("nome-rede-existe");
                var ids = List(c.Body, "id_empresas").Select(i => (int)i).ToList(); var es = Unchained(c).Where(e => ids.Contains((int)e["id_empresa"])).ToList();
                if (es.Count == 0 || es.Count != ids.Count || es.Select(e => (int)e["id_ramo_atividade"]).Distinct().Count() > 1) throw new Fail("rede-invalida");
                var r = c.Pay(0); var rd = new JObject { ["id_rede"] = c.NextId(), ["drede"] = nome, ["id_ramo_atividade"] = es[0]["id_ramo_atividade"], ["dramo_atividade"] = es[0]["dramo_atividade"], ["dinheiro"] = 0.0, ["empresas_ids"] = new JArray(ids) };
                List(c.CurrentPersonagem, "redes").Add(rd); Sigla(rd, c); return r;
            };
            handlers["adicionarNegocioRedeEmpresa"] = c =>
            {
                var rd = c.Rede(); var e = Unchained(c).FirstOrDefault(e => (int)e["id_empresa"] == c.BodyInt("id_empresa")) ?? throw new Fail("empresa-invalida");
                if ((int)e["id_ramo_atividade"] != (int)rd["id_ramo_atividade"]) throw new Fail("rede-invalida");
                var r = c.Pay(0); ((JArray)rd["empresas_ids"]).Add(e["id_empresa"]); Sigla(rd, c); return r;
            };
            handlers["getRedeModulos"] = c =>
            {
                var rd = c.Rede(); var us = c.Units(rd).ToList();
                var mods = new object[] {
                    new { cmodulo = "info", dmodulo = "Chain", info = new { drede = rd["drede"], segmento_ramo = rd["dramo_atividade"], avaliacao_geral = us.Select(e => (double?)e["avaliacao_geral"] ?? 0).DefaultIfEmpty(0).Average(), qtde_novas_atividades = us.Sum(e => List(e, "atividades").Count(a => (int?)a["lido"] != 1)) } },
                    new { cmodulo = "funcionarios", dmodulo = "Employees", funcionarios = new { qtde_funcionarios = Cargos(c, rd).Count(x => x["funcionario"]?.Type == JTokenType.Object), qualidade_media = 0.0, max_funcionarios = ((JArray)c.World["cargos_rede"]).Count } },
                    new { cmodulo = "financeiro", dmodulo = "Finances", financeiro = new { fluxo_caixa = List(rd, "fluxo_caixa") } } };
                return new { modulos = mods, dinheiro = rd["dinheiro"], rodada = c.World["rodada"], turnos = c.CurrentPersonagem["turnos"], acesso_antecipado = c.User["acesso_antecipado"] ?? 0 };
            };
            handlers["getRedeEmpresasFinanceiro"] = c => { var rd = c.Rede(); return new { dinheiro = rd["dinheiro"], contas_a_pagar = Resumo(ChainBills(c, rd)) }; };
            handlers["getRedeEmpresasContasAPagar"] = c => { var rd = c.Rede(); return new { dinheiro = rd["dinheiro"], contas_a_pagar = Rodadas(c, ChainBills(c, rd), true), assistente_financeiro = !SemGerente(c, rd, 1) }; };
            handlers["getRedeEmpresasContasAPagarAssistente"] = c => new { contas_a_pagar = Rodadas(c, ChainBills(c, c.Rede()), false) };
            handlers["getRedeEmpresasContasAPagarGerente"] = c => { var rd = c.Rede(); return new { contas_a_pagar = Rodadas(c, ChainBills(c, rd), false), gerente_pg_atrasado = SemGerente(c, rd, 1), assistentes = Assistentes(c, rd, 3) }; };
            handlers["getRedeEmpresasContasAReceberGerente"] = c => { var rd = c.Rede(); return new { contas_a_receber = Group(c.Units(rd).SelectMany(e => List(e, "contas_a_receber").Children<JObject>()), "contas_a_receber"), gerente_pg_atrasado = SemGerente(c, rd, 1), assistentes = Assistentes(c, rd, 3) }; };
            handlers["pagarContaRedeEmpresas"] = c =>
            {
                var rd = c.Rede(); var e = c.Units(rd).FirstOrDefault(e => List(e, "contas_a_pagar").Any(b => (int)b["id_conta"] == c.BodyInt("conta"))) ?? throw new Fail("conta-invalida");
                var r = PayBills(c, [(e, Find(e["contas_a_pagar"], "id_conta", c["conta"]))], rd); return Json.Merge(r, new { rede = RedeJson(c, rd) });
            };
            handlers["pagarTipoContaRedeEmpresasAssistente"] = handlers["pagarTipoContaRedeEmpresasGerente"] = c => { var rd = c.Rede(); return PayBills(c, c.Units(rd).SelectMany((e, i) => List(e, "contas_a_pagar").Children<JObject>().Where(b => (int)b["rodada_vencto"] == c.BodyInt("rodada_vencto") && (Selecionada(c["contas_selecionadas"], b) || c["contas_selecionadas"].Any(s => s.ToString() == b["id_tipo_conta"] + "-" + i))).Select(b => (e, b))).ToList(), rd); };
            handlers["getRedeEmpresasPublicidadesGerente"] = c => { var rd = c.Rede(); return new { servicos = ChainAds(c, rd), gerente_pg_atrasado = SemGerente(c, rd, 2), assistentes = Assistentes(c, rd, 4) }; };
            handlers["pagarPublicidadesRedeEmpresasGerente"] = c =>
            {
                var rd = c.Rede(); var sel = List(c.Body, "servicos_selecionados").Select(k => (string)(k is JObject ? k["Key"] : k)).ToList();
                var ss = c.Units(rd).SelectMany(e => List(e, "servicos").Where(s => (int?)s["id_tipo_servico"] == 2 && sel.Contains(s["id_servico"].ToString()))).ToList();
                var r = c.Pay(ss.Sum(s => (double?)s["vr_sinal"] ?? 0), rd); ss.ForEach(s => s["rodadas_restantes"] = ((int?)s["rodadas_restantes"] ?? 0) + 1); return r;
            };
            handlers["transferirDinheiroRedeEmpresas"] = c =>
            {
                var rd = c.Rede(); var v = c.BodyDouble("valor"); if (v <= 0) throw new Fail("valor-insuficiente");
                bool dep = (string)c["tipo_transferencia"] == "D"; c.Pay(v, dep ? c.CurrentPersonagem : rd); (dep ? rd : c.CurrentPersonagem)["dinheiro"] = (double)(dep ? rd : c.CurrentPersonagem)["dinheiro"] + v;
                return new { turnos = c.CurrentPersonagem["turnos"], dinheiro_personagem = c.CurrentPersonagem["dinheiro"], dinheiro_rede = rd["dinheiro"] };
            };
            handlers["getRedeEmpresasSaldosUnidades"] = c => { var rd = c.Rede(); return new { turnos = c.CurrentPersonagem["turnos"], dinheiro = rd["dinheiro"], saldos = c.Units(rd).Select((e, i) => new { ordem_rede = i, sigla_rede = e["sigla_rede"], dinheiro = e["dinheiro"] }) }; };
            handlers["transferirDinheiroRedeEmpresasUnidades"] = c =>
            {
                var rd = c.Rede(); var v = c.BodyDouble("valor"); var us = c.Units(rd).Where((e, i) => List(c.Body, "unidades").Any(u => (int)u == i || (int)u == (int)e["id_empresa"])).ToList();
                if (v <= 0 || us.Count == 0 || us.Any(e => (double)e["dinheiro"] < v)) throw new Fail("valor-insuficiente");
                c.Pay(0, rd); us.ForEach(e => e["dinheiro"] = (double)e["dinheiro"] - v); rd["dinheiro"] = (double)rd["dinheiro"] + v * us.Count; return new { };
            };
            handlers["getRedeCargosFuncionarios"] = c => new { cargos = Cargos(c, c.Rede()) };
            handlers["searchOfertasRedeFuncionarios"] = c => new { ofertas = c.World["ofertas_funcionario_rede"].Where(o => o["cargo"]["id_cargo"].ToString() == Find(c.World["cargos_rede"], "id_cargo", c["cargo"], "cargo-invalido")["id_cargo"].ToString()) };
            handlers["contratarFuncionarioRede"] = c =>
            {
                var rd = c.Rede(); var of = Find(c.World["ofertas_funcionario_rede"], "id_oferta", c["id_oferta"]); var cg = Cargos(c, rd).FirstOrDefault(x => (int)x["id_cargo"] == (int)of["cargo"]["id_cargo"] && x["funcionario"]?.Type != JTokenType.Object) ?? throw new Fail("oferta-invalida");
                var r = c.Pay((double)of["salario"] + (double)of["vr_previdencia"] + (double)of["vr_fgts"] + (double)of["vr_beneficios"], rd);
                var f = (JObject)of.DeepClone(); f.Remove("id_oferta"); f.AddFirst(new JProperty("id_funcionario", c.NextId())); f["cargo"] = Strip((JObject)cg); cg["funcionario"] = f; return r;
            };
            handlers["demitirFuncionarioRede"] = c => { var rd = c.Rede(); var cg = Cargos(c, rd).FirstOrDefault(x => (int?)x["funcionario"]?["id_funcionario"] == c.BodyInt("id_funcionario")) ?? throw new Fail("funcionario-invalido"); var r = c.Pay(0); cg["funcionario"] = null; return r; };
        }

        static double Renewal(JToken servico) => (double?)servico["vr_sinal"] ?? (double)servico["vr_rodada"]; // an ad renews at its down payment, else one round
        // the checkouts of the structure's level, each run by a cashier in hiring order; a cashier takes 4 payments an hour per point of quality
        static JArray Caixas(JObject empresa) { var operadores = List(empresa, "funcionarios").Where(f => (int?)f["cargo"]?["id_cargo"] == 5).ToList(); return JArray.FromObject(Enumerable.Range(0, (int?)List(empresa, "estruturas").FirstOrDefault(s => (string)s["cod_estrutura"] == "caixas")?["capacidade"] ?? 0).Select(i => new { num_caixa = i + 1, doperador = i < operadores.Count ? (string)operadores[i]["dfuncionario"] : null, dstatus = i < operadores.Count ? "Operating" : "Closed", is_operating = i < operadores.Count, capacidade = i < operadores.Count ? (int)(4 * (double)operadores[i]["qualidade"]) : 0 })); }
        static JArray Cargos(RequestContext c, JObject rede) => (JArray)(rede["cargos"] ??= c.World["cargos_rede"].DeepClone());
        static void Sigla(JObject rede, RequestContext c) { int i = 0; foreach (var e in c.Units(rede)) e["sigla_rede"] = ((string)rede["drede"]).ToUpper()[..Math.Min(3, ((string)rede["drede"]).Length)] + "-" + ++i; }
    }
}
