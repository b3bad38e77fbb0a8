// A plain stand-in of the game's server (not the game): businesses, chains, finances, staff, stock, mail, banks and real estate.
using Newtonsoft.Json.Linq;
using static PriteMex.GameServer.G;

namespace PriteMex.GameServer
{
    public static partial class GameServer
    {
        static Dictionary<string, Func<C, object>> Handlers(Dictionary<string, (string, bool)> tokens)
        {
            var H = new Dictionary<string, Func<C, object>>();
            AddAccounts(H, tokens); AddBusiness(H); AddMoney(H); AddBankImob(H);
            return H;
        }

        static JObject Rede(C c, JObject r) => G.Merge(Strip(r), new { empresa_ativa_idx = 0, empresas = c.Units(r).Select(e => G.Merge(Emp(c, e), new { inventario = Inv(c, c.U, "e" + e["id_empresa"]) })) });
        static IEnumerable<JObject> Unchained(C c) => L(c.Pj, "empresas").Children<JObject>().Where(e => !L(c.Pj, "redes").Any(r => r["empresas_ids"].Any(i => (int)i == (int)e["id_empresa"])));
        static IEnumerable<JObject> Offers(C c, string k, JObject e) => c.W[k].Children<JObject>().Where(o => o["id_ramo_atividade"] == null || (int)o["id_ramo_atividade"] == (int)e["id_ramo_atividade"]);
        static JObject Estoque(JObject e, IEnumerable<JToken> ps = null) { ps ??= L(e, "produtos"); return new() { ["qtde_produtos"] = (int)ps.Sum(p => (double)p["qtde_estoque"]), ["max_produtos"] = L(e, "estruturas").FirstOrDefault(s => (string)s["cod_estrutura"] == "estoque")?["capacidade"] ?? 1000, ["vr_total_custo"] = ps.Sum(p => (double)p["qtde_estoque"] * (double)p["vr_un_custo"]), ["qualidade_media"] = ps.Select(p => (double)p["qualidade"]).DefaultIfEmpty(0).Average() }; }
        static JObject Area(JObject e, JObject a)
        {
            var ps = L(e, "produtos").Where(p => (int?)p["id_tipo_area_venda"] == (int)a["id_tipo_area_venda"]).ToList();
            double custo = ps.Sum(p => (double)p["qtde_area_venda"] * (double)p["vr_un_custo"]), venda = ps.Sum(p => (double)p["qtde_area_venda"] * (double)p["vr_un_venda"]);
            return G.Merge((JObject)a.DeepClone(), new { qtde_produtos = (int)ps.Sum(p => (double)p["qtde_area_venda"]), vr_total_custo = custo, vr_total_venda = venda, lucro_esperado = venda - custo, margem_lucro = custo > 0 ? (venda - custo) / custo * 100 : 0 });
        }

        // a restructuring pays each level bought (niveis_reestruturacao above 0); capacities go between base (level 1) and current by the levels
        static double Reestr(JToken l) => l?.Sum(s => ((double?)s["upgrade_custo"] ?? 0) * Math.Max((int?)s["niveis_reestruturacao"] ?? 0, 0)) ?? 0;
        static JArray Niveis(JToken l, int sign) => new(l.Select(s => { int da = (int)s["proxima_area"] - (int)s["area"], a = (int)s["area"] + sign * da * ((int)s["nivel"] - 1); return G.Merge((JObject)s.DeepClone(), new { capacidade = (int)s["capacidade"] + sign * ((int?)s["upgrade_capacidade"] ?? 0) * ((int)s["nivel"] - 1), area = a, proxima_area = a + da, niveis_reestruturacao = 0 }); }).Select(s => G.Merge(s, new { proxima_capacidade = (int)s["capacidade"] + ((int?)s["upgrade_capacidade"] ?? 0) })));

        // where a business can go: the character's free properties (nothing to pay), the market and other players' listings; no structures means the base ones
        static IEnumerable<JObject> Livres(C c) => L(c.Pj, "propriedades").Children<JObject>().Where(a => a["id_empresa"] == null || a["id_empresa"].Type == JTokenType.Null);
        static IEnumerable<JObject> Anuncios(C c) => c.Chars.Where(p => p != c.P).SelectMany(p => L(p, "propriedades").Children<JObject>()).Where(a => a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer);
        static JObject Imovel(C c, int id) => Livres(c).Concat(c.W["imoveis"].Children<JObject>()).Concat(Anuncios(c)).FirstOrDefault(a => (int)a["id_ativo"] == id);
        static double Preco(C c, JObject im) => im == null || im.Parent == c.Pj["propriedades"] ? 0 : (double?)im["vr_venda"] ?? 0;
        static JToken Estr(C c, JToken im) => im?["estruturas"] is JArray { Count: > 0 } l ? l : c.W["estruturas"];

        // what closing settles: the business's cash (C), its bills and the services' cancellation fees (D), and the total (T) the character receives
        static List<JObject> Contas(JObject e)
        {
            var l = new List<JObject> { new() { ["descricao"] = "Business cash", ["valor"] = e["dinheiro"], ["tipo"] = "C" } };
            l.AddRange(L(e, "contas_a_pagar").Select(b => new JObject { ["descricao"] = b["descricao"], ["valor"] = -(double)b["valor"], ["tipo"] = "D" }));
            l.AddRange(L(e, "servicos").Select(s => new JObject { ["descricao"] = "Cancel " + s["dservico"], ["valor"] = -((double?)s["vr_cancelamento"] ?? 0), ["tipo"] = "D" }));
            l.Add(new JObject { ["descricao"] = "Total", ["valor"] = l.Sum(x => (double)x["valor"]), ["tipo"] = "T" }); return l;
        }

        // the building that comes with an offer (id_ativo 0), listed first when founding a business
        static IEnumerable<JToken> Padrao(C c) => c.I("id_ramo_atividade") > 0 && c.I("area_util_atual") == 0 ? c.W["ofertas_empresa"].Where(o => (int)o["id_ramo_atividade"] == c.I("id_ramo_atividade")).Take(1)
            .Select(o => new JObject { ["id_ativo"] = 0, ["tipo"] = "I", ["area_util_total"] = o["area_minima"], ["area_util_construida"] = o["area_minima"], ["id_regiao"] = 0, ["dregiao"] = "Any Zone", ["vr_base"] = 0.0, ["vr_compra"] = 0.0 }) : [];

        static void AddBusiness(Dictionary<string, Func<C, object>> H)
        {
            H["getPersonagemRedesEmpresas"] = c => new { redes = L(c.Pj, "redes").Children<JObject>().Select(r => Rede(c, r)).Concat(c.N(0) == 1 ? Unchained(c).Select(e => new JObject { ["id_rede"] = 0, ["drede"] = e["nome_fantasia"], ["id_ramo_atividade"] = e["id_ramo_atividade"], ["dramo_atividade"] = e["dramo_atividade"], ["dinheiro"] = e["dinheiro"], ["empresa_ativa_idx"] = 0, ["empresas"] = new JArray(Emp(c, e)) }) : []) };
            H["getPersonagemEmpresasSemRede"] = c => new { empresas = Unchained(c).Select(e => Emp(c, e)) };
            H["getRegioes"] = c => new { regioes = c.W["regioes"] };
            H["getRegiao"] = c => { var r = Find(c.W["regioes"], "id_regiao", c.N(0), "regiao-invalida"); return new { regiao = Strip(r), faixas_renda = r["faixas_renda"], faixas_etarias = r["faixas_etarias"] }; };
            H["searchOfertasEmpresa"] = c =>
            {
                var lic = c.W["licencas"][(int?)c.Pj["licenca"] ?? 0];
                var full = L(c.Pj, "empresas").Count >= (int)lic["max_qtde_empresas"];
                return new { ofertas = c.W["ofertas_empresa"].Where(o => c.I("id_segmento") == 0 || (int)o["id_segmento"] == c.I("id_segmento")), licenca_requerida = full ? c.W["licencas"][((int?)c.Pj["licenca"] ?? 0) + 1] : null };
            };
            H["comprarLicencaExpansao"] = c =>
            {
                var n = ((int?)c.Pj["licenca"] ?? 0) + 1;
                var lic = n < ((JArray)c.W["licencas"]).Count ? c.W["licencas"][n] : throw new Fail("licenca-invalida");
                var r = c.Pay((double)lic["vr_licenca"]); c.Pj["licenca"] = n; return r;
            };
            H["searchOfertasImoveis"] = c => new
            {
                ofertas = (c.I("propriedades_personagem") == 1 ? Livres(c) : Padrao(c).Concat(c.W["imoveis"].Concat(Anuncios(c))))
                    .Select(a => G.Merge((JObject)a.DeepClone(), new { estruturas = Estr(c, a), dimobiliaria = (string)a["dimobiliaria"] ?? "Market" }))
            };
            H["fundarEmpresa"] = c =>
            {
                var of = Find(c.W["ofertas_empresa"], "id_oferta", c["id_oferta"]);
                var own = L(c.Pj, "propriedades").Children<JObject>().FirstOrDefault(a => (int)a["id_ativo"] == c.I("id_imovel"));
                var seller = c.Chars.FirstOrDefault(p => p != c.P && L(p, "propriedades").Any(a => (int)a["id_ativo"] == c.I("id_imovel") && a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer));
                var reg = c.W["regioes"].Children<JObject>().FirstOrDefault(x => (int)x["id_regiao"] == c.I("id_regiao_padrao")) ?? c.W["regioes"].First();
                var im = own ?? (c.I("id_imovel") == 0 ? new JObject { ["id_ativo"] = 0, ["area_util_total"] = of["area_minima"], ["area_util_construida"] = of["area_minima"], ["id_regiao"] = reg["id_regiao"], ["dregiao"] = reg["dregiao"] }
                    : Find(seller?["propriedades"] ?? c.W["imoveis"], "id_ativo", c["id_imovel"], "imovel-invalido"));
                var preco = own == null ? (double?)im["vr_venda"] ?? 0 : 0;
                var nome = ((string)c["nome_fantasia"] ?? "").Trim();
                if (nome == "") throw new Fail("nome-invalido");
                if (c.Biz.Any(e => (string)e["nome_fantasia"] == nome)) throw new Fail("nome-fantasia-existe");
                var lic = c.W["licencas"][(int?)c.Pj["licenca"] ?? 0];
                if (L(c.Pj, "empresas").Count >= (int)lic["max_qtde_empresas"]) throw new Fail("licenca-requerida");
                var r = c.Pay((double)of["valor"] + preco);
                var e = new JObject
                {
                    ["id_empresa"] = c.Id(), ["nome_fantasia"] = nome, ["id_ativo"] = im["id_ativo"], ["area_util_total"] = im["area_util_total"], ["area_util_construida"] = im["area_util_construida"], ["id_regiao"] = im["id_regiao"], ["dregiao"] = im["dregiao"],
                    ["id_ramo_atividade"] = of["id_ramo_atividade"], ["dramo_atividade"] = of["dramo_atividade"], ["id_segmento"] = of["id_segmento"], ["dsegmento"] = of["dsegmento"],
                    ["dinheiro"] = 0.0, ["rodada_fundacao"] = c.W["rodada"], ["valuation"] = of["valor"], ["status_type"] = "ok", ["status_msg"] = "Open", ["avaliacao_geral"] = null, ["estruturas"] = Estr(c, im).DeepClone(),
                    ["areas_venda"] = (int)of["id_segmento"] == 1 ? c.W["areas_venda"].DeepClone() : new JArray(), ["formas_pagto"] = c.W["tipos_pagto"].DeepClone()
                };
                if (own != null) own["id_empresa"] = e["id_empresa"];
                if (preco > 0) { if (seller != null) seller["dinheiro"] = (double)seller["dinheiro"] + preco; im.Remove(); im["vr_compra"] = preco; im["vr_venda"] = null; im["id_empresa"] = e["id_empresa"]; L(c.Pj, "propriedades").Add(im); }
                L(c.Pj, "empresas").Add(e);
                return G.Merge(r, new { empresa = Emp(c, e) });
            };
            H["getEmpresaModulos"] = c =>
            {
                var e = c.E(); int seg = (int)e["id_segmento"];
                var rede = L(c.Pj, "redes").Children<JObject>().FirstOrDefault(r => r["empresas_ids"].Any(i => (int)i == (int)e["id_empresa"]));
                JObject M(string k, string d, string prop, object v) => new() { ["cmodulo"] = k, ["dmodulo"] = d, [prop] = v == null ? null : JToken.FromObject(v) };
                var mods = new List<JObject> { M("info", "Business", "info", new { nome_fantasia = e["nome_fantasia"], segmento_ramo = e["dramo_atividade"], avaliacao_geral = e["avaliacao_geral"], status = e["status_msg"], qtde_novas_atividades = L(e, "atividades").Count(a => (int?)a["lido"] != 1), qtde_novos_alertas = L(e, "alertas").Count(a => (int?)a["lido"] != 1), config_pagamentos = seg == 1, rede = rede == null ? null : G.Merge(Rede(c, rede), new { empresa_ativa_idx = rede["empresas_ids"].Select(i => (int)i).ToList().IndexOf((int)e["id_empresa"]) }) }) };
                if (seg == 1) { mods.Add(M("mostruario", "Showcase", "mostruario", L(e, "areas_venda").Children<JObject>().Select(a => Area(e, a)).FirstOrDefault())); mods.Add(M("estoque", "Storage", "estoque", Estoque(e))); }
                if (seg == 2) mods.Add(M("bank_emprestimos", "Loans", "bank_emprestimos", BankSummary(e)));
                if (seg == 3) { mods.Add(M("ofertas_imobiliarias", "Offers", "ofertas_imobiliarias", ImobSummary(c, e))); mods.Add(M("ativos_imobiliarios", "Assets", "ativos_imobiliarios", ImobAssets(e))); }
                mods.Add(M("funcionarios", "Employees", "funcionarios", new { qtde_funcionarios = L(e, "funcionarios").Count, qualidade_media = L(e, "funcionarios").Select(f => (double)f["qualidade"]).DefaultIfEmpty(0).Average(), max_funcionarios = e["max_funcionarios"] ?? 10 }));
                mods.Add(M("servicos", "Services", "servicos", new { tipos_servico = L(e, "servicos").GroupBy(s => (string)s["dtipo_servico"]).Select(g => new { dtipo_servico = g.Key, qtde_contratos = g.Count(), vr_contratos = g.Sum(s => (double)s["vr_rodada"]) }) }));
                mods.Add(M("estrutura", "Structures", "estruturas", new { estruturas = L(e, "estruturas") }));
                mods.Add(M("financeiro", "Finances", "financeiro", new { fluxo_caixa = L(e, "fluxo_caixa") }));
                var rel = L(e, "relatorios").LastOrDefault(x => (int?)x["lido"] != 1); if (rel != null) rel["lido"] = 1; // the summary of a new report shows once
                return new { modulos = mods, dinheiro = e["dinheiro"], rodada = c.W["rodada"], turnos = c.Pj["turnos"], relatorio = rel };
            };
            H["getEmpresaAlertas"] = c => new { alertas = L(c.E(), "alertas") };
            H["getEmpresaEstruturas"] = c => { var e = c.E(); return new { estruturas = L(e, "estruturas"), area_util_total = e["area_util_total"], area_util_construida = e["area_util_construida"], id_regiao = e["id_regiao"], dregiao = e["dregiao"], id_ativo = e["id_ativo"] }; };
            H["upgradeEstruturaEmpresa"] = c =>
            {
                var e = c.E(); var s = Find(e["estruturas"], "cod_estrutura", c["cod_estrutura"], "estrutura-invalida");
                if (L(e, "estruturas").Sum(x => (int)x["area"]) + (int)s["proxima_area"] - (int)s["area"] > (int)e["area_util_total"]) throw new Fail("area-insuficiente");
                var r = c.Pay((double?)s["upgrade_custo"] ?? 0, e);
                s["nivel"] = (int)s["nivel"] + 1; s["capacidade"] = (int)s["capacidade"] + ((int?)s["upgrade_capacidade"] ?? 0);
                s["proxima_capacidade"] = (int)s["capacidade"] + ((int?)s["upgrade_capacidade"] ?? 0); var da = (int)s["proxima_area"] - (int)s["area"]; s["area"] = s["proxima_area"]; s["proxima_area"] = (int)s["area"] + da;
                return r;
            };
            H["trocarImovelEmpresa"] = c =>
            {
                var e = c.E(); var im = Imovel(c, c.I("id_ativo")) ?? throw new Fail("imovel-invalido"); var preco = Preco(c, im); var r = c.Pay(preco + Reestr(c["reestruturacao"]), e);
                foreach (var k in new[] { "id_ativo", "area_util_total", "area_util_construida", "id_regiao", "dregiao" }) e[k] = im[k];
                e["estruturas"] = Niveis(c["reestruturacao"] is JArray a && a.Count > 0 ? a : Estr(c, im), 1);
                if (im.Parent != c.Pj["propriedades"]) { var seller = c.Chars.FirstOrDefault(p => p["propriedades"] == im.Parent); if (seller != null) seller["dinheiro"] = (double)seller["dinheiro"] + preco; im.Remove(); im["vr_compra"] = preco; im["vr_venda"] = null; im["dt_venda"] = null; L(c.Pj, "propriedades").Add(im); }
                foreach (var o in L(c.Pj, "propriedades").Where(o => (int?)o["id_empresa"] == (int)e["id_empresa"])) o["id_empresa"] = null;
                im["id_empresa"] = e["id_empresa"];
                return G.Merge(r, new { empresa = Emp(c, e) });
            };
            H["getReestruturacaoImovel"] = c =>
            {
                var im = Imovel(c, c.N(0));
                var e = c.A.Length > 1 ? L(c.Pj, "empresas").Children<JObject>().FirstOrDefault(x => (int)x["id_empresa"] == c.N(1)) : null;
                var own = e != null && (int?)e["id_ativo"] == c.N(0); // the business's own building: its structures at base capacity, nothing to pay for the building
                return new { estruturas = own ? Niveis(e["estruturas"], -1) : Estr(c, im), vr_base = own ? 0 : Preco(c, im) };
            };
            H["reestruturarImovelEmpresa"] = c => { var e = c.E(); var r = c.Pay(Reestr(c["reestruturacao"]), e); e["estruturas"] = Niveis(c["reestruturacao"], 1); return r; };
            H["getEmpresaContasParaFechar"] = c => new { contas = Contas(c.E()) };
            H["fecharEmpresa"] = c =>
            {
                var e = c.E(); var r = c.Pay(0);
                c.Pj["dinheiro"] = (double)c.Pj["dinheiro"] + Math.Max((double)Contas(e).Last()["valor"], 0);
                foreach (var a in L(c.Pj, "propriedades").Where(a => (int?)a["id_empresa"] == (int)e["id_empresa"])) a["id_empresa"] = null;
                foreach (var rd in L(c.Pj, "redes")) rd["empresas_ids"].FirstOrDefault(i => (int)i == (int)e["id_empresa"])?.Remove();
                e.Remove(); return c.T();
            };

            H["getEmpresaFuncionarios"] = c => new { funcionarios = L(c.E(), "funcionarios") };
            H["getEmpresaCargos"] = c => new { cargos = c.W["cargos"].Where(o => o["id_segmento"] == null || (int)o["id_segmento"] == (int)c.E()["id_segmento"]) };
            H["searchOfertasFuncionarios"] = c => { var e = c.E(); return new { ofertas = c.W["ofertas_funcionario"].Where(o => c.W["cargos"].Any(k => (int)k["id_cargo"] == (int)o["cargo"]["id_cargo"] && (k["id_segmento"] == null || (int)k["id_segmento"] == (int)e["id_segmento"]))) }; };
            H["contratarFuncionario"] = c =>
            {
                var e = c.E(); var of = Find(c.W["ofertas_funcionario"], "id_oferta", c["id_oferta"]);
                if (L(e, "funcionarios").Count >= ((int?)e["max_funcionarios"] ?? 10)) throw new Fail("qtde-excedente");
                var r = c.Pay((double)of["salario"] + (double)of["vr_previdencia"] + (double)of["vr_fgts"] + (double)of["vr_beneficios"], e);
                var f = (JObject)of.DeepClone(); f.Remove("id_oferta"); f.AddFirst(new JProperty("id_funcionario", c.Id()));
                L(e, "funcionarios").Add(f); of.Remove(); return r;
            };
            H["demitirFuncionario"] = c => { var e = c.E(); var r = c.Pay(0, e); Find(e["funcionarios"], "id_funcionario", c["id_funcionario"], "funcionario-invalido").Remove(); return r; };
            // the staff of a role as they are now, each with the items last saved for them
            JArray withRole(JObject e, int cargo, string k, JToken saved) => new(L(e, "funcionarios").Where(f => (int?)f["cargo"]?["id_cargo"] == cargo).Select(f => new JObject { [k] = f, ["itens"] = saved?.FirstOrDefault(x => (int?)x[k]?["id_funcionario"] == (int)f["id_funcionario"])?["itens"] ?? new JArray() }));
            H["getEmpresaFuncaoComprador"] = c =>
            {
                var e = c.E(); var s = (JObject)(e["comprador"] ??= new JObject { ["id_estrategia"] = 1, ["vr_caixa_minimo"] = 0.0 });
                var itens = withRole(e, 2, "comprador", s["compradores_itens"]);
                return new { vr_caixa_minimo = s["vr_caixa_minimo"], id_estrategia = s["id_estrategia"], estrategias = c.W["estrategias"], compradores_itens = itens };
            };
            H["atuEmpresaFuncaoComprador"] = c => { var e = c.E(); var r = c.Pay(0, e); c.B.Remove("email"); e["comprador"] = c.B; return r; };
            H["getEmpresaFuncaoRepositorEstrategias"] = c =>
            {
                var e = c.E(); var s = (JObject)(e["repositor"] ??= new JObject { ["estrategia_base"] = 1, ["id_estrategia_1"] = 1, ["id_estrategia_2"] = 2, ["id_estrategia_3"] = 3, ["id_estrategia_4"] = 4 });
                var o = (JObject)s.DeepClone(); o["estrategias"] = c.W["estrategias"];
                o["repositores_itens"] = withRole(e, 1, "repositor", s["repositores_itens"]);
                return o;
            };
            H["atuEmpresaFuncaoRepositorEstrategias"] = c => { var e = c.E(); var r = c.Pay(0, e); c.B.Remove("email"); e["repositor"] = c.B; return r; };
            H["getEmpresaFuncaoRepositorMargens"] = c => { var e = c.E(); return new { tipos_produtos = Offers(c, "tipos_produto", e).Select(t => G.Merge((JObject)t.DeepClone(), new { produtos = L(e, "produtos").Where(p => (int)p["id_tipo_produto"] == (int)t["id_tipo_produto"]) })) }; };
            H["atuEmpresaFuncaoRepositorMargens"] = c =>
            {
                var e = c.E(); var r = c.Pay(0, e);
                foreach (var p in c["tipos_produtos"].SelectMany(t => t["produtos"]?.Children<JObject>() ?? []))
                    if (L(e, "produtos").FirstOrDefault(x => (int)x["id_produto"] == (int)p["id_produto"]) is JObject q) q["margem_produto"] = p["margem_produto"];
                return r;
            };

            H["getEmpresaTiposProduto"] = c => new { tipos_produto = Offers(c, "tipos_produto", c.E()) };
            H["searchOfertasProduto"] = c => { var e = c.E(); return new { ofertas = Offers(c, "ofertas_produto", e), tipos_produto = Offers(c, "tipos_produto", e) }; };
            H["comprarProduto"] = c =>
            {
                var e = c.E(); var of = Find(c.W["ofertas_produto"], "id_oferta", c["id_oferta_"] ?? c["id_oferta"]); var q = (int?)(c["quantidade_"] ?? c["quantidade"]) ?? 0;
                if (q <= 0) throw new Fail("qtde-insuficiente");
                var st = Estoque(e); if ((double)st["qtde_produtos"] + q > (double)st["max_produtos"]) throw new Fail("qtde-insuficiente", new JObject { ["qtde_disponivel"] = (int)st["max_produtos"] - (int)st["qtde_produtos"] });
                var r = c.Pay((double)of["valor"] * q, e);
                var tp = c.W["tipos_produto"].First(t => (int)t["id_tipo_produto"] == (int)of["id_tipo_produto"]);
                var p = L(e, "produtos").Children<JObject>().FirstOrDefault(p => (int)p["id_produto"] == (int)of["id_produto"]);
                if (p == null) L(e, "produtos").Add(p = new JObject { ["id_produto"] = of["id_produto"], ["id_tipo_produto"] = of["id_tipo_produto"], ["dproduto"] = of["dproduto"], ["nome_foto"] = of["nome_foto"], ["qualidade"] = of["qualidade"], ["qtde_estoque"] = 0, ["qtde_mostruario"] = 0, ["qtde_area_venda"] = 0, ["vr_un_venda"] = (double)of["valor"] * 1.5, ["margem_min"] = tp["margem_min"], ["margem_max"] = tp["margem_max"], ["margem_produto"] = 50 });
                p["qtde_estoque"] = (double)p["qtde_estoque"] + q; p["vr_un_custo"] = of["valor"]; of["qtde_estoque"] = (int)of["qtde_estoque"] - q;
                return G.Merge(r, new { qtde_disponivel = (int)p["qtde_estoque"], produtoLista = p });
            };
            H["getEmpresaCategoriasEstoque"] = c => { var e = c.E(); return new { categorias = L(e, "produtos").GroupBy(p => (int)p["id_tipo_produto"]).Select(g => G.Merge(Estoque(e, g), new { id_tipo_produto = g.Key, dtipo_produto = c.W["tipos_produto"].First(t => (int)t["id_tipo_produto"] == g.Key)["dtipo_produto"] })) }; };
            H["getEmpresaCategoriaEstoqueProdutos"] = c => new { produtos = L(c.E(), "produtos").Where(p => (int)p["id_tipo_produto"] == c.N(1)) };
            H["getEmpresaAreasVenda"] = c => { var e = c.E(); return new { areas_venda = L(e, "areas_venda").Children<JObject>().Select(a => Area(e, a)) }; };
            H["getEmpresaAreaVendaProdutos"] = c => new { produtos = L(c.E(), "produtos").Where(p => (int?)p["id_tipo_area_venda"] == c.N(1)) };
            H["alterarAreaVendaProduto"] = c =>
            {
                var e = c.E(); var a = Find(e["areas_venda"], "id_tipo_area_venda", c.N(1), "area-invalida"); var p = Find(e["produtos"], "id_produto", c.N(2), "produto-invalido");
                var q = c.I("quantidade"); var total = (double)p["qtde_estoque"] + ((int?)p["id_tipo_area_venda"] == c.N(1) ? (double)p["qtde_area_venda"] : 0);
                if (q < 0 || q > total) throw new Fail("qtde-insuficiente");
                var other = (double)Area(e, a)["qtde_produtos"] - ((int?)p["id_tipo_area_venda"] == c.N(1) ? (double)p["qtde_area_venda"] : 0);
                if (other + q > (double)a["max_produtos"]) throw new Fail("qtde-excedente");
                c.Pay(0, e);
                p["qtde_estoque"] = total - q; p["qtde_area_venda"] = q; p["qtde_mostruario"] = q; p["id_tipo_area_venda"] = c.N(1); p["vr_un_venda"] = c.V("preco_venda");
                var s = Area(e, a); return new { qtde_produtos = s["qtde_produtos"], max_produtos = s["max_produtos"], turnos = c.Pj["turnos"] };
            };

            H["getEmpresaUltimasAtividades"] = c => new { itens = L(c.E(), "atividades"), boosts = L(c.W, "boosts") };
            H["getEmpresaFeedbacksVisita"] = c => new { feedbacks = L(c.E(), "feedbacks").Where(f => (int)f["id_visita"] == c.N(1)) };
            H["getEmpresaUltimosRelatoriosVenda"] = c => new { relatorios = L(c.E(), "relatorios") };
            H["getEmpresaRelatorioVenda"] = c => new { relatorio = L(c.Pj, "empresas").SelectMany(e => L(e, "relatorios")).FirstOrDefault(r => (int)r["id_relatorio"] == c.N(0)) ?? throw new Fail("relatorio-invalido") };
            H["getPersonagemEmails"] = c => new { emails = L(c.Pj, "emails") };
            H["getPersonagemEmail"] = c => { var m = Find(c.Pj["emails"], "id_email", c.N(0), "email-invalido"); m["lido"] = 1; return new { email = m }; };
            H["getEmailRelatorioVenda"] = c =>
            {
                var m = Find(c.Pj["emails"], "id_email", c.N(0), "email-invalido"); m["lido"] = 1;
                var e = c.E(1); var rel = L(e, "relatorios").Children<JObject>().FirstOrDefault(r => (int)r["rodada"] == c.N(2)) ?? throw new Fail("relatorio-invalido");
                var o = Strip(rel); o.Remove("id_relatorio"); o["id_email"] = m["id_email"]; o["nome_fantasia"] = e["nome_fantasia"]; return new { email = o };
            };
            H["removerPersonagemEmails"] = c => { foreach (var m in L(c.B, "emails")) L(c.Pj, "emails").FirstOrDefault(x => (int)x["id_email"] == (int)m["id_email"])?.Remove(); return new { }; };
        }
    }
}
