// A plain stand-in of the game's server (not the game): businesses, chains, finances, staff, stock, mail, banks and real estate.
using Newtonsoft.Json.Linq;
using static PriteMex.GameServer.Json;

namespace PriteMex.GameServer
{
    public static partial class GameServer
    {
        static Dictionary<string, Func<RequestContext, object>> Handlers(Dictionary<string, (string, bool)> tokens)
        {
            var handlers = new Dictionary<string, Func<RequestContext, object>>();
            AddAccounts(handlers, tokens); AddBusiness(handlers); AddMoney(handlers); AddBankImob(handlers);
            return handlers;
        }

        static JObject RedeJson(RequestContext c, JObject rede) => Json.Merge(Strip(rede), new { empresa_ativa_idx = 0, empresas = c.Units(rede).Select(e => Json.Merge(EmpresaJson(c, e), new { inventario = InventarioJson(c, c.User, "e" + e["id_empresa"]) })) });
        static IEnumerable<JObject> Unchained(RequestContext c) => List(c.CurrentPersonagem, "empresas").Children<JObject>().Where(e => !List(c.CurrentPersonagem, "redes").Any(r => r["empresas_ids"].Any(i => (int)i == (int)e["id_empresa"])));
        static IEnumerable<JObject> Offers(RequestContext c, string key, JObject empresa) => c.World[key].Children<JObject>().Where(o => o["id_ramo_atividade"] == null || (int)o["id_ramo_atividade"] == (int)empresa["id_ramo_atividade"]);
        static JObject Estoque(JObject empresa, IEnumerable<JToken> produtos = null) { produtos ??= List(empresa, "produtos"); return new() { ["qtde_produtos"] = (int)produtos.Sum(p => (double)p["qtde_estoque"]), ["max_produtos"] = List(empresa, "estruturas").FirstOrDefault(s => (string)s["cod_estrutura"] == "estoque")?["capacidade"] ?? 1000, ["vr_total_custo"] = produtos.Sum(p => (double)p["qtde_estoque"] * (double)p["vr_un_custo"]), ["qualidade_media"] = produtos.Select(p => (double)p["qualidade"]).DefaultIfEmpty(0).Average() }; }
        static JObject Area(JObject empresa, JObject area)
        {
            var produtos = List(empresa, "produtos").Where(p => (int?)p["id_tipo_area_venda"] == (int)area["id_tipo_area_venda"]).ToList();
            double custo = produtos.Sum(p => (double)p["qtde_area_venda"] * (double)p["vr_un_custo"]), venda = produtos.Sum(p => (double)p["qtde_area_venda"] * (double)p["vr_un_venda"]);
            return Json.Merge((JObject)area.DeepClone(), new { qtde_produtos = (int)produtos.Sum(p => (double)p["qtde_area_venda"]), vr_total_custo = custo, vr_total_venda = venda, lucro_esperado = venda - custo, margem_lucro = custo > 0 ? (venda - custo) / custo * 100 : 0 });
        }

        // a restructuring pays each level bought (niveis_reestruturacao above 0); capacities go between base (level 1) and current by the levels
        static double CustoReestruturacao(JToken estruturas) => estruturas?.Sum(s => ((double?)s["upgrade_custo"] ?? 0) * Math.Max((int?)s["niveis_reestruturacao"] ?? 0, 0)) ?? 0;
        static JArray Niveis(JToken estruturas, int sign) => new(estruturas.Select(s => { int da = (int)s["proxima_area"] - (int)s["area"], a = (int)s["area"] + sign * da * ((int)s["nivel"] - 1); return Json.Merge((JObject)s.DeepClone(), new { capacidade = (int)s["capacidade"] + sign * ((int?)s["upgrade_capacidade"] ?? 0) * ((int)s["nivel"] - 1), area = a, proxima_area = a + da, niveis_reestruturacao = 0 }); }).Select(s => Json.Merge(s, new { proxima_capacidade = (int)s["capacidade"] + ((int?)s["upgrade_capacidade"] ?? 0) })));

        // where a business can go: the character's free properties (nothing to pay), the market and other players' listings; no structures means the base ones
        static IEnumerable<JObject> Livres(RequestContext c) => List(c.CurrentPersonagem, "propriedades").Children<JObject>().Where(a => a["id_empresa"] == null || a["id_empresa"].Type == JTokenType.Null);
        static IEnumerable<JObject> Anuncios(RequestContext c) => c.Chars.Where(p => p != c.Personagem).SelectMany(p => List(p, "propriedades").Children<JObject>()).Where(a => a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer);
        static JObject Imovel(RequestContext c, int id) => Livres(c).Concat(c.World["imoveis"].Children<JObject>()).Concat(Anuncios(c)).FirstOrDefault(a => (int)a["id_ativo"] == id);
        static double Preco(RequestContext c, JObject imovel) => imovel == null || imovel.Parent == c.CurrentPersonagem["propriedades"] ? 0 : (double?)imovel["vr_venda"] ?? 0;
        static JToken EstruturasImovel(RequestContext c, JToken imovel) => imovel?["estruturas"] is JArray { Count: > 0 } estruturas ? estruturas : c.World["estruturas"];

        // what closing settles: the business's cash (C), its bills and the services' cancellation fees (D), and the total (T) the character receives
        static List<JObject> Contas(JObject empresa)
        {
            var contas = new List<JObject> { new() { ["descricao"] = "Business cash", ["valor"] = empresa["dinheiro"], ["tipo"] = "C" } };
            contas.AddRange(List(empresa, "contas_a_pagar").Select(b => new JObject { ["descricao"] = b["descricao"], ["valor"] = -(double)b["valor"], ["tipo"] = "D" }));
            contas.AddRange(List(empresa, "servicos").Select(s => new JObject { ["descricao"] = "Cancel " + s["dservico"], ["valor"] = -((double?)s["vr_cancelamento"] ?? 0), ["tipo"] = "D" }));
            contas.Add(new JObject { ["descricao"] = "Total", ["valor"] = contas.Sum(x => (double)x["valor"]), ["tipo"] = "T" }); return contas;
        }

        // the building that comes with an offer (id_ativo 0), listed first when founding a business
        static IEnumerable<JToken> Padrao(RequestContext c) => c.BodyInt("id_ramo_atividade") > 0 && c.BodyInt("area_util_atual") == 0 ? c.World["ofertas_empresa"].Where(o => (int)o["id_ramo_atividade"] == c.BodyInt("id_ramo_atividade")).Take(1)
            .Select(o => new JObject { ["id_ativo"] = 0, ["tipo"] = "I", ["area_util_total"] = o["area_minima"], ["area_util_construida"] = o["area_minima"], ["id_regiao"] = 0, ["dregiao"] = "Any Zone", ["vr_base"] = 0.0, ["vr_compra"] = 0.0 }) : [];

        static void AddBusiness(Dictionary<string, Func<RequestContext, object>> handlers)
        {
            handlers["getPersonagemRedesEmpresas"] = c => new { redes = List(c.CurrentPersonagem, "redes").Children<JObject>().Select(r => RedeJson(c, r)).Concat(c.PathInt(0) == 1 ? Unchained(c).Select(e => new JObject { ["id_rede"] = 0, ["drede"] = e["nome_fantasia"], ["id_ramo_atividade"] = e["id_ramo_atividade"], ["dramo_atividade"] = e["dramo_atividade"], ["dinheiro"] = e["dinheiro"], ["empresa_ativa_idx"] = 0, ["empresas"] = new JArray(EmpresaJson(c, e)) }) : []) };
            handlers["getPersonagemEmpresasSemRede"] = c => new { empresas = Unchained(c).Select(e => EmpresaJson(c, e)) };
            handlers["getRegioes"] = c => new { regioes = c.World["regioes"] };
            handlers["getRegiao"] = c => { var r = Find(c.World["regioes"], "id_regiao", c.PathInt(0), "regiao-invalida"); return new { regiao = Strip(r), faixas_renda = r["faixas_renda"], faixas_etarias = r["faixas_etarias"] }; };
            handlers["searchOfertasEmpresa"] = c =>
            {
                var lic = c.World["licencas"][(int?)c.CurrentPersonagem["licenca"] ?? 0];
                var full = List(c.CurrentPersonagem, "empresas").Count >= (int)lic["max_qtde_empresas"];
                return new { ofertas = c.World["ofertas_empresa"].Where(o => c.BodyInt("id_segmento") == 0 || (int)o["id_segmento"] == c.BodyInt("id_segmento")), licenca_requerida = full ? c.World["licencas"][((int?)c.CurrentPersonagem["licenca"] ?? 0) + 1] : null };
            };
            handlers["comprarLicencaExpansao"] = c =>
            {
                var n = ((int?)c.CurrentPersonagem["licenca"] ?? 0) + 1;
                var lic = n < ((JArray)c.World["licencas"]).Count ? c.World["licencas"][n] : throw new Fail("licenca-invalida");
                var r = c.Pay((double)lic["vr_licenca"]); c.CurrentPersonagem["licenca"] = n; return r;
            };
            handlers["searchOfertasImoveis"] = c => new
            {
                ofertas = (c.BodyInt("propriedades_personagem") == 1 ? Livres(c) : Padrao(c).Concat(c.World["imoveis"].Concat(Anuncios(c))))
                    .Select(a => Json.Merge((JObject)a.DeepClone(), new { estruturas = EstruturasImovel(c, a), dimobiliaria = (string)a["dimobiliaria"] ?? "Market" }))
            };
            handlers["fundarEmpresa"] = c =>
            {
                var of = Find(c.World["ofertas_empresa"], "id_oferta", c["id_oferta"]);
                var own = List(c.CurrentPersonagem, "propriedades").Children<JObject>().FirstOrDefault(a => (int)a["id_ativo"] == c.BodyInt("id_imovel"));
                var seller = c.Chars.FirstOrDefault(p => p != c.Personagem && List(p, "propriedades").Any(a => (int)a["id_ativo"] == c.BodyInt("id_imovel") && a["vr_venda"]?.Type is JTokenType.Float or JTokenType.Integer));
                var reg = c.World["regioes"].Children<JObject>().FirstOrDefault(x => (int)x["id_regiao"] == c.BodyInt("id_regiao_padrao")) ?? c.World["regioes"].First();
                var im = own ?? (c.BodyInt("id_imovel") == 0 ? new JObject { ["id_ativo"] = 0, ["area_util_total"] = of["area_minima"], ["area_util_construida"] = of["area_minima"], ["id_regiao"] = reg["id_regiao"], ["dregiao"] = reg["dregiao"] }
                    : Find(seller?["propriedades"] ?? c.World["imoveis"], "id_ativo", c["id_imovel"], "imovel-invalido"));
                var preco = own == null ? (double?)im["vr_venda"] ?? 0 : 0;
                var nome = ((string)c["nome_fantasia"] ?? "").Trim();
                if (nome == "") throw new Fail("nome-invalido");
                if (c.Biz.Any(e => (string)e["nome_fantasia"] == nome)) throw new Fail("nome-fantasia-existe");
                var lic = c.World["licencas"][(int?)c.CurrentPersonagem["licenca"] ?? 0];
                if (List(c.CurrentPersonagem, "empresas").Count >= (int)lic["max_qtde_empresas"]) throw new Fail("licenca-requerida");
                var r = c.Pay((double)of["valor"] + preco);
                var e = new JObject
                {
                    ["id_empresa"] = c.NextId(), ["nome_fantasia"] = nome, ["id_ativo"] = im["id_ativo"], ["area_util_total"] = im["area_util_total"], ["area_util_construida"] = im["area_util_construida"], ["id_regiao"] = im["id_regiao"], ["dregiao"] = im["dregiao"],
                    ["id_ramo_atividade"] = of["id_ramo_atividade"], ["dramo_atividade"] = of["dramo_atividade"], ["id_segmento"] = of["id_segmento"], ["dsegmento"] = of["dsegmento"],
                    ["dinheiro"] = 0.0, ["rodada_fundacao"] = c.World["rodada"], ["valuation"] = of["valor"], ["status_type"] = "ok", ["status_msg"] = "Open", ["avaliacao_geral"] = null, ["estruturas"] = EstruturasImovel(c, im).DeepClone(),
                    ["areas_venda"] = (int)of["id_segmento"] == 1 ? c.World["areas_venda"].DeepClone() : new JArray(), ["formas_pagto"] = c.World["tipos_pagto"].DeepClone()
                };
                if (own != null) own["id_empresa"] = e["id_empresa"];
                if (preco > 0) { if (seller != null) seller["dinheiro"] = (double)seller["dinheiro"] + preco; im.Remove(); im["vr_compra"] = preco; im["vr_venda"] = null; im["id_empresa"] = e["id_empresa"]; List(c.CurrentPersonagem, "propriedades").Add(im); }
                List(c.CurrentPersonagem, "empresas").Add(e);
                return Json.Merge(r, new { empresa = EmpresaJson(c, e) });
            };
            handlers["getEmpresaModulos"] = c =>
            {
                var e = c.Empresa(); int seg = (int)e["id_segmento"];
                var rede = List(c.CurrentPersonagem, "redes").Children<JObject>().FirstOrDefault(r => r["empresas_ids"].Any(i => (int)i == (int)e["id_empresa"]));
                JObject Modulo(string codigo, string descricao, string prop, object valor) => new() { ["cmodulo"] = codigo, ["dmodulo"] = descricao, [prop] = valor == null ? null : JToken.FromObject(valor) };
                var mods = new List<JObject> { Modulo("info", "Business", "info", new { nome_fantasia = e["nome_fantasia"], segmento_ramo = e["dramo_atividade"], avaliacao_geral = e["avaliacao_geral"], status = e["status_msg"], qtde_novas_atividades = List(e, "atividades").Count(a => (int?)a["lido"] != 1), qtde_novos_alertas = List(e, "alertas").Count(a => (int?)a["lido"] != 1), config_pagamentos = seg == 1, rede = rede == null ? null : Json.Merge(RedeJson(c, rede), new { empresa_ativa_idx = rede["empresas_ids"].Select(i => (int)i).ToList().IndexOf((int)e["id_empresa"]) }) }) };
                if (seg == 1) { mods.Add(Modulo("mostruario", "Showcase", "mostruario", List(e, "areas_venda").Children<JObject>().Select(a => Area(e, a)).FirstOrDefault())); mods.Add(Modulo("estoque", "Storage", "estoque", Estoque(e))); }
                if (seg == 2) mods.Add(Modulo("bank_emprestimos", "Loans", "bank_emprestimos", BankSummary(e)));
                if (seg == 3) { mods.Add(Modulo("ofertas_imobiliarias", "Offers", "ofertas_imobiliarias", ImobSummary(c, e))); mods.Add(Modulo("ativos_imobiliarios", "Assets", "ativos_imobiliarios", ImobAssets(e))); }
                mods.Add(Modulo("funcionarios", "Employees", "funcionarios", new { qtde_funcionarios = List(e, "funcionarios").Count, qualidade_media = List(e, "funcionarios").Select(f => (double)f["qualidade"]).DefaultIfEmpty(0).Average(), max_funcionarios = e["max_funcionarios"] ?? 10 }));
                mods.Add(Modulo("servicos", "Services", "servicos", new { tipos_servico = List(e, "servicos").GroupBy(s => (string)s["dtipo_servico"]).Select(g => new { dtipo_servico = g.Key, qtde_contratos = g.Count(), vr_contratos = g.Sum(s => (double)s["vr_rodada"]) }) }));
                mods.Add(Modulo("estrutura", "Structures", "estruturas", new { estruturas = List(e, "estruturas") }));
                mods.Add(Modulo("financeiro", "Finances", "financeiro", new { fluxo_caixa = List(e, "fluxo_caixa") }));
                var rel = List(e, "relatorios").LastOrDefault(x => (int?)x["lido"] != 1); if (rel != null) rel["lido"] = 1; // the summary of a new report shows once
                return new { modulos = mods, dinheiro = e["dinheiro"], rodada = c.World["rodada"], turnos = c.CurrentPersonagem["turnos"], relatorio = rel };
            };
            handlers["getEmpresaAlertas"] = c => new { alertas = List(c.Empresa(), "alertas") };
            handlers["getEmpresaEstruturas"] = c => { var e = c.Empresa(); return new { estruturas = List(e, "estruturas"), area_util_total = e["area_util_total"], area_util_construida = e["area_util_construida"], id_regiao = e["id_regiao"], dregiao = e["dregiao"], id_ativo = e["id_ativo"] }; };
            handlers["upgradeEstruturaEmpresa"] = c =>
            {
                var e = c.Empresa(); var s = Find(e["estruturas"], "cod_estrutura", c["cod_estrutura"], "estrutura-invalida");
                if (List(e, "estruturas").Sum(x => (int)x["area"]) + (int)s["proxima_area"] - (int)s["area"] > (int)e["area_util_total"]) throw new Fail("area-insuficiente");
                var r = c.Pay((double?)s["upgrade_custo"] ?? 0, e);
                s["nivel"] = (int)s["nivel"] + 1; s["capacidade"] = (int)s["capacidade"] + ((int?)s["upgrade_capacidade"] ?? 0);
                s["proxima_capacidade"] = (int)s["capacidade"] + ((int?)s["upgrade_capacidade"] ?? 0); var da = (int)s["proxima_area"] - (int)s["area"]; s["area"] = s["proxima_area"]; s["proxima_area"] = (int)s["area"] + da;
                return r;
            };
            handlers["trocarImovelEmpresa"] = c =>
            {
                var e = c.Empresa(); var im = Imovel(c, c.BodyInt("id_ativo")) ?? throw new Fail("imovel-invalido"); var preco = Preco(c, im); var r = c.Pay(preco + CustoReestruturacao(c["reestruturacao"]), e);
                foreach (var k in new[] { "id_ativo", "area_util_total", "area_util_construida", "id_regiao", "dregiao" }) e[k] = im[k];
                e["estruturas"] = Niveis(c["reestruturacao"] is JArray a && a.Count > 0 ? a : EstruturasImovel(c, im), 1);
                if (im.Parent != c.CurrentPersonagem["propriedades"]) { var seller = c.Chars.FirstOrDefault(p => p["propriedades"] == im.Parent); if (seller != null) seller["dinheiro"] = (double)seller["dinheiro"] + preco; im.Remove(); im["vr_compra"] = preco; im["vr_venda"] = null; im["dt_venda"] = null; List(c.CurrentPersonagem, "propriedades").Add(im); }
                foreach (var o in List(c.CurrentPersonagem, "propriedades").Where(o => (int?)o["id_empresa"] == (int)e["id_empresa"])) o["id_empresa"] = null;
                im["id_empresa"] = e["id_empresa"];
                return Json.Merge(r, new { empresa = EmpresaJson(c, e) });
            };
            handlers["getReestruturacaoImovel"] = c =>
            {
                var im = Imovel(c, c.PathInt(0));
                var e = c.PathArgs.Length > 1 ? List(c.CurrentPersonagem, "empresas").Children<JObject>().FirstOrDefault(x => (int)x["id_empresa"] == c.PathInt(1)) : null;
                var own = e != null && (int?)e["id_ativo"] == c.PathInt(0); // the business's own building: its structures at base capacity, nothing to pay for the building
                return new { estruturas = own ? Niveis(e["estruturas"], -1) : EstruturasImovel(c, im), vr_base = own ? 0 : Preco(c, im) };
            };
            handlers["reestruturarImovelEmpresa"] = c => { var e = c.Empresa(); var r = c.Pay(CustoReestruturacao(c["reestruturacao"]), e); e["estruturas"] = Niveis(c["reestruturacao"], 1); return r; };
            handlers["getEmpresaContasParaFechar"] = c => new { contas = Contas(c.Empresa()) };
            handlers["fecharEmpresa"] = c =>
            {
                var e = c.Empresa(); var r = c.Pay(0);
                c.CurrentPersonagem["dinheiro"] = (double)c.CurrentPersonagem["dinheiro"] + Math.Max((double)Contas(e).Last()["valor"], 0);
                foreach (var a in List(c.CurrentPersonagem, "propriedades").Where(a => (int?)a["id_empresa"] == (int)e["id_empresa"])) a["id_empresa"] = null;
                foreach (var rd in List(c.CurrentPersonagem, "redes")) rd["empresas_ids"].FirstOrDefault(i => (int)i == (int)e["id_empresa"])?.Remove();
                e.Remove(); return c.TurnsAndMoney();
            };

            handlers["getEmpresaFuncionarios"] = c => new { funcionarios = List(c.Empresa(), "funcionarios") };
            handlers["getEmpresaCargos"] = c => new { cargos = c.World["cargos"].Where(o => o["id_segmento"] == null || (int)o["id_segmento"] == (int)c.Empresa()["id_segmento"]) };
            handlers["searchOfertasFuncionarios"] = c => { var e = c.Empresa(); return new { ofertas = c.World["ofertas_funcionario"].Where(o => c.World["cargos"].Any(k => (int)k["id_cargo"] == (int)o["cargo"]["id_cargo"] && (k["id_segmento"] == null || (int)k["id_segmento"] == (int)e["id_segmento"]))) }; };
            handlers["contratarFuncionario"] = c =>
            {
                var e = c.Empresa(); var of = Find(c.World["ofertas_funcionario"], "id_oferta", c["id_oferta"]);
                if (List(e, "funcionarios").Count >= ((int?)e["max_funcionarios"] ?? 10)) throw new Fail("qtde-excedente");
                var r = c.Pay((double)of["salario"] + (double)of["vr_previdencia"] + (double)of["vr_fgts"] + (double)of["vr_beneficios"], e);
                var f = (JObject)of.DeepClone(); f.Remove("id_oferta"); f.AddFirst(new JProperty("id_funcionario", c.NextId()));
                List(e, "funcionarios").Add(f); of.Remove(); return r;
            };
            handlers["demitirFuncionario"] = c => { var e = c.Empresa(); var r = c.Pay(0, e); Find(e["funcionarios"], "id_funcionario", c["id_funcionario"], "funcionario-invalido").Remove(); return r; };
            // the staff of a role as they are now, each with the items last saved for them
            JArray withRole(JObject empresa, int cargo, string roleKey, JToken saved) => new(List(empresa, "funcionarios").Where(f => (int?)f["cargo"]?["id_cargo"] == cargo).Select(f => new JObject { [roleKey] = f, ["itens"] = saved?.FirstOrDefault(x => (int?)x[roleKey]?["id_funcionario"] == (int)f["id_funcionario"])?["itens"] ?? new JArray() }));
            handlers["getEmpresaFuncaoComprador"] = c =>
            {
                var e = c.Empresa(); var s = (JObject)(e["comprador"] ??= new JObject { ["id_estrategia"] = 1, ["vr_caixa_minimo"] = 0.0 });
                var itens = withRole(e, 2, "comprador", s["compradores_itens"]);
                return new { vr_caixa_minimo = s["vr_caixa_minimo"], id_estrategia = s["id_estrategia"], estrategias = c.World["estrategias"], compradores_itens = itens };
            };
            handlers["atuEmpresaFuncaoComprador"] = c => { var e = c.Empresa(); var r = c.Pay(0, e); c.Body.Remove("email"); e["comprador"] = c.Body; return r; };
            handlers["getEmpresaFuncaoRepositorEstrategias"] = c =>
            {
                var e = c.Empresa(); var s = (JObject)(e["repositor"] ??= new JObject { ["estrategia_base"] = 1, ["id_estrategia_1"] = 1, ["id_estrategia_2"] = 2, ["id_estrategia_3"] = 3, ["id_estrategia_4"] = 4 });
                var o = (JObject)s.DeepClone(); o["estrategias"] = c.World["estrategias"];
                o["repositores_itens"] = withRole(e, 1, "repositor", s["repositores_itens"]);
                return o;
            };
            handlers["atuEmpresaFuncaoRepositorEstrategias"] = c => { var e = c.Empresa(); var r = c.Pay(0, e); c.Body.Remove("email"); e["repositor"] = c.Body; return r; };
            handlers["getEmpresaFuncaoRepositorMargens"] = c => { var e = c.Empresa(); return new { tipos_produtos = Offers(c, "tipos_produto", e).Select(t => Json.Merge((JObject)t.DeepClone(), new { produtos = List(e, "produtos").Where(p => (int)p["id_tipo_produto"] == (int)t["id_tipo_produto"]) })) }; };
            handlers["atuEmpresaFuncaoRepositorMargens"] = c =>
            {
                var e = c.Empresa(); var r = c.Pay(0, e);
                foreach (var p in c["tipos_produtos"].SelectMany(t => t["produtos"]?.Children<JObject>() ?? []))
                    if (List(e, "produtos").FirstOrDefault(x => (int)x["id_produto"] == (int)p["id_produto"]) is JObject q) q["margem_produto"] = p["margem_produto"];
                return r;
            };

            handlers["getEmpresaTiposProduto"] = c => new { tipos_produto = Offers(c, "tipos_produto", c.Empresa()) };
            handlers["searchOfertasProduto"] = c => { var e = c.Empresa(); return new { ofertas = Offers(c, "ofertas_produto", e), tipos_produto = Offers(c, "tipos_produto", e) }; };
            handlers["comprarProduto"] = c =>
            {
                var e = c.Empresa(); var of = Find(c.World["ofertas_produto"], "id_oferta", c["id_oferta_"] ?? c["id_oferta"]); var q = (int?)(c["quantidade_"] ?? c["quantidade"]) ?? 0;
                if (q <= 0) throw new Fail("qtde-insuficiente");
                var st = Estoque(e); if ((double)st["qtde_produtos"] + q > (double)st["max_produtos"]) throw new Fail("qtde-insuficiente", new JObject { ["qtde_disponivel"] = (int)st["max_produtos"] - (int)st["qtde_produtos"] });
                var r = c.Pay((double)of["valor"] * q, e);
                var tp = c.World["tipos_produto"].First(t => (int)t["id_tipo_produto"] == (int)of["id_tipo_produto"]);
                var p = List(e, "produtos").Children<JObject>().FirstOrDefault(p => (int)p["id_produto"] == (int)of["id_produto"]);
                if (p == null) List(e, "produtos").Add(p = new JObject { ["id_produto"] = of["id_produto"], ["id_tipo_produto"] = of["id_tipo_produto"], ["dproduto"] = of["dproduto"], ["nome_foto"] = of["nome_foto"], ["qualidade"] = of["qualidade"], ["qtde_estoque"] = 0, ["qtde_mostruario"] = 0, ["qtde_area_venda"] = 0, ["vr_un_venda"] = (double)of["valor"] * 1.5, ["margem_min"] = tp["margem_min"], ["margem_max"] = tp["margem_max"], ["margem_produto"] = 50 });
                p["qtde_estoque"] = (double)p["qtde_estoque"] + q; p["vr_un_custo"] = of["valor"]; of["qtde_estoque"] = (int)of["qtde_estoque"] - q;
                return Json.Merge(r, new { qtde_disponivel = (int)p["qtde_estoque"], produtoLista = p });
            };
            handlers["getEmpresaCategoriasEstoque"] = c => { var e = c.Empresa(); return new { categorias = List(e, "produtos").GroupBy(p => (int)p["id_tipo_produto"]).Select(g => Json.Merge(Estoque(e, g), new { id_tipo_produto = g.Key, dtipo_produto = c.World["tipos_produto"].First(t => (int)t["id_tipo_produto"] == g.Key)["dtipo_produto"] })) }; };
            handlers["getEmpresaCategoriaEstoqueProdutos"] = c => new { produtos = List(c.Empresa(), "produtos").Where(p => (int)p["id_tipo_produto"] == c.PathInt(1)) };
            handlers["getEmpresaAreasVenda"] = c => { var e = c.Empresa(); return new { areas_venda = List(e, "areas_venda").Children<JObject>().Select(a => Area(e, a)) }; };
            handlers["getEmpresaAreaVendaProdutos"] = c => new { produtos = List(c.Empresa(), "produtos").Where(p => (int?)p["id_tipo_area_venda"] == c.PathInt(1)) };
            handlers["alterarAreaVendaProduto"] = c =>
            {
                var e = c.Empresa(); var a = Find(e["areas_venda"], "id_tipo_area_venda", c.PathInt(1), "area-invalida"); var p = Find(e["produtos"], "id_produto", c.PathInt(2), "produto-invalido");
                var q = c.BodyInt("quantidade"); var total = (double)p["qtde_estoque"] + ((int?)p["id_tipo_area_venda"] == c.PathInt(1) ? (double)p["qtde_area_venda"] : 0);
                if (q < 0 || q > total) throw new Fail("qtde-insuficiente");
                var other = (double)Area(e, a)["qtde_produtos"] - ((int?)p["id_tipo_area_venda"] == c.PathInt(1) ? (double)p["qtde_area_venda"] : 0);
                if (other + q > (double)a["max_produtos"]) throw new Fail("qtde-excedente");
                c.Pay(0, e);
                p["qtde_estoque"] = total - q; p["qtde_area_venda"] = q; p["qtde_mostruario"] = q; p["id_tipo_area_venda"] = c.PathInt(1); p["vr_un_venda"] = c.BodyDouble("preco_venda");
                var s = Area(e, a); return new { qtde_produtos = s["qtde_produtos"], max_produtos = s["max_produtos"], turnos = c.CurrentPersonagem["turnos"] };
            };

            handlers["getEmpresaUltimasAtividades"] = c => new { itens = List(c.Empresa(), "atividades"), boosts = List(c.World, "boosts") };
            handlers["getEmpresaFeedbacksVisita"] = c => new { feedbacks = List(c.Empresa(), "feedbacks").Where(f => (int)f["id_visita"] == c.PathInt(1)) };
            handlers["getEmpresaUltimosRelatoriosVenda"] = c => new { relatorios = List(c.Empresa(), "relatorios") };
            handlers["getEmpresaRelatorioVenda"] = c => new { relatorio = List(c.CurrentPersonagem, "empresas").SelectMany(e => List(e, "relatorios")).FirstOrDefault(r => (int)r["id_relatorio"] == c.PathInt(0)) ?? throw new Fail("relatorio-invalido") };
            handlers["getPersonagemEmails"] = c => new { emails = List(c.CurrentPersonagem, "emails") };
            handlers["getPersonagemEmail"] = c => { var m = Find(c.CurrentPersonagem["emails"], "id_email", c.PathInt(0), "email-invalido"); m["lido"] = 1; return new { email = m }; };
            handlers["getEmailRelatorioVenda"] = c =>
            {
                var m = Find(c.CurrentPersonagem["emails"], "id_email", c.PathInt(0), "email-invalido"); m["lido"] = 1;
                var e = c.Empresa(1); var rel = List(e, "relatorios").Children<JObject>().FirstOrDefault(r => (int)r["rodada"] == c.PathInt(2)) ?? throw new Fail("relatorio-invalido");
                var o = Strip(rel); o.Remove("id_relatorio"); o["id_email"] = m["id_email"]; o["nome_fantasia"] = e["nome_fantasia"]; return new { email = o };
            };
            handlers["removerPersonagemEmails"] = c => { foreach (var m in List(c.Body, "emails")) List(c.CurrentPersonagem, "emails").FirstOrDefault(x => (int)x["id_email"] == (int)m["id_email"])?.Remove(); return new { }; };
        }
    }
}
