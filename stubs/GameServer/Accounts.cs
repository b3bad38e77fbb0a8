// A plain stand-in of the game's server (not the game): accounts, characters, inventory, rankings, store and ads.
using Newtonsoft.Json.Linq;
using static PriteMex.GameServer.Json;

namespace PriteMex.GameServer
{
    public static partial class GameServer
    {
        static JObject Session(RequestContext c, Dictionary<string, (string, bool)> tokens, JObject user)
        {
            string accessToken = "a" + Guid.NewGuid().ToString("N"), refreshToken = "r" + Guid.NewGuid().ToString("N");
            tokens[accessToken] = ((string)user["email"], false); tokens[refreshToken] = ((string)user["email"], true);
            c.User = user; c.Personagem = user["personagens"].Children<JObject>().FirstOrDefault(p => (int)p["id_personagem"] == ((int?)user["atual"] ?? 0));
            return new JObject { ["access_token"] = accessToken, ["refresh_token"] = refreshToken, ["email"] = user["email"], ["usuario"] = user["usuario"], ["rodada"] = c.World["rodada"], ["acesso_antecipado"] = user["acesso_antecipado"] ?? 0, ["personagem"] = c.Personagem == null ? null : PersonagemJson(c, c.Personagem) };
        }

        static JArray InventarioJson(RequestContext c, JObject owner, string key) => new(List(owner, "inventario").Children<JObject>().Select(i => { var x = (JObject)i.DeepClone(); x["equipped"] = (string)i["em"] == key ? 1 : 0; x.Remove("em"); return x; }));

        static double Patrimonio(JObject personagem) => (double)personagem["dinheiro"] + List(personagem, "empresas").Sum(e => (double)e["dinheiro"] + ((double?)e["valuation"] ?? 0)) + List(personagem, "redes").Sum(r => (double)r["dinheiro"]) + List(personagem, "propriedades").Sum(a => (double?)a["vr_compra"] ?? 0);

        // a business's metrics from its own state: rounds since founding, sales reports and receivables less bills; an overdue bill lowers the score
        static JObject Metricas(RequestContext c, JObject empresa)
        {
            int rodada = (int)c.World["rodada"], tempoAtividade = rodada - ((int?)empresa["rodada_fundacao"] ?? rodada) + 1;
            double receita = List(empresa, "relatorios").Sum(r => (double)r["vr_total_venda"]) + List(empresa, "contas_a_receber").Sum(x => (double)x["valor"]), contas = List(empresa, "contas_a_pagar").Concat(List(empresa, "contas_pagas")).Sum(x => (double)x["valor"]);
            return JObject.FromObject(new { tempo_atividade = tempoAtividade, receita_media = receita / tempoAtividade, lucro_medio = (receita - contas) / tempoAtividade, score_credito = 500 + 15 * (tempoAtividade - 1) - 50 * List(empresa, "contas_a_pagar").Count(x => (int)x["rodada_vencto"] < rodada) });
        }
        static JObject PersonagemJson(RequestContext c, JObject personagem)
        {
            var user = c.Users.First(u => u["personagens"].Contains(personagem));
            var json = Strip(personagem); json["patrimonio"] = Patrimonio(personagem); json["aposentadoria"] = personagem["aposentadoria"]; json["usuario"] = user["usuario"]; json["inventario"] = InventarioJson(c, user, "p" + personagem["id_personagem"]);
            var all = c.Chars.ToList();
            json["rank_dinheiro"] = all.Count(x => (double)x["dinheiro"] > (double)personagem["dinheiro"]) + 1;
            json["rank_patrimonio"] = all.Count(x => Patrimonio(x) > Patrimonio(personagem)) + 1;
            return json;
        }

        static JObject EmpresaJson(RequestContext c, JObject empresa) { var json = Strip(empresa); json["qtde_funcionarios"] = List(empresa, "funcionarios").Count; return json; }

        static JObject SetItemEquipado(RequestContext c, JObject item, int equipped, int? idPersonagem, int? idEmpresa)
        {
            string key = idPersonagem != null ? "p" + idPersonagem : idEmpresa != null ? "e" + idEmpresa : null;
            if (equipped == 1 && key != null)
            {
                foreach (var o in List(c.User, "inventario").Children<JObject>().Where(o => (string)o["em"] == key && (int)o["item"]["id_tipo_cosmetico"] == (int)item["item"]["id_tipo_cosmetico"])) o["em"] = null;
                item["em"] = key;
            }
            else if (equipped == 0 && (key == null || (string)item["em"] == key)) item["em"] = null;
            return item;
        }

        static void AddAccounts(Dictionary<string, Func<RequestContext, object>> handlers, Dictionary<string, (string, bool)> tokens)
        {
            handlers["cadastroEmail"] = c =>
            {
                string email = ((string)c["email"] ?? "").Trim().ToLower(), nome = ((string)c["usuario"] ?? "").Trim();
                if (!email.Contains('@')) throw new Fail("invalid-email");
                if (c.Users.Any(u => (string)u["email"] == email)) throw new Fail("email-existe");
                if (c.Users.Any(u => (string)u["usuario"] == nome)) throw new Fail("usuario-existe");
                var u = new JObject { ["email"] = email, ["senha"] = c["senha"], ["usuario"] = nome, ["is_guest"] = 0, ["diamantes"] = 0, ["personagens"] = new JArray(), ["inventario"] = new JArray() };
                List(c.World, "users").Add(u);
                return Session(c, tokens, u);
            };
            handlers["loginEmail"] = c =>
            {
                var u = c.Users.FirstOrDefault(u => (string)u["email"] == ((string)c["email"] ?? "").Trim().ToLower() && (string)u["senha"] == (string)c["senha"]);
                return u == null ? throw new Fail("unauthorized") : Session(c, tokens, u);
            };
            handlers["loginGuest"] = c =>
            {
                var serial = (string)c["serial_device"] ?? "device";
                var u = c.Users.FirstOrDefault(u => (string)u["serial"] == serial && (int)u["is_guest"] == 1);
                if (u == null)
                {
                    var n = c.NextId();
                    List(c.World, "users").Add(u = new JObject { ["email"] = $"guest{n}@pritemex.test", ["senha"] = serial, ["serial"] = serial, ["usuario"] = $"Guest{n}", ["is_guest"] = 1, ["diamantes"] = 0, ["personagens"] = new JArray(), ["inventario"] = new JArray() });
                }
                return Session(c, tokens, u);
            };
            handlers["redefinirSenha"] = c => c.Users.Any(u => (string)u["email"] == ((string)c["email"] ?? "").Trim().ToLower()) ? new { } : throw new Fail("invalid-email");
            handlers["tryRefreshToken"] = c => { var s = Session(c, tokens, c.User); return new { access_token = s["access_token"], refresh_token = s["refresh_token"] }; };

            handlers["criarPersonagem"] = c =>
            {
                if (string.IsNullOrWhiteSpace((string)c["nome"])) throw new Fail("nome-invalido");
                var p = (JObject)c.World["novo_personagem"].DeepClone();
                p["id_personagem"] = c.NextId(); p["nome"] = c["nome"]; p["sobrenome"] = c["sobrenome"];
                List(c.User, "personagens").Add(p); c.User["atual"] = p["id_personagem"]; c.Personagem = p;
                return new { personagem = PersonagemJson(c, p) };
            };
            handlers["getPersonagens"] = c => new { personagens = c.User["personagens"].Children<JObject>().Select(p => PersonagemJson(c, p)) };
            handlers["deletarPersonagem"] = c =>
            {
                PersonagemDoUsuario(c, c.BodyInt("id_personagem")).Remove();
                if ((int?)c.User["atual"] == c.BodyInt("id_personagem")) c.User["atual"] = c.User["personagens"].FirstOrDefault()?["id_personagem"];
                return new { };
            };
            handlers["aposentarPersonagem"] = c =>
            {
                var p = c.CurrentPersonagem; var m = new { tempo_atividade = (int)c.World["rodada"], receita_media = List(p, "empresas").Sum(e => (double)e["dinheiro"]), lucro_medio = 0.0, score_credito = 500 };
                if (c.BodyInt("aceite") == 1) { p.Remove(); c.User["atual"] = c.User["personagens"].FirstOrDefault()?["id_personagem"]; c.User["diamantes"] = (int)c.User["diamantes"] + ((int?)p["aposentadoria"]?["valor_premio"] ?? 0); }
                else if (p["aposentadoria"] is JObject a) a["aceite"] = 0;
                return new { metricas = m };
            };
            handlers["getDadosPersonagem"] = c =>
            {
                var p = PersonagemDoUsuario(c, c.PathInt(0)); c.User["atual"] = p["id_personagem"]; c.Personagem = p;
                return new { rodada = c.World["rodada"], acesso_antecipado = c.User["acesso_antecipado"] ?? 0, personagem = PersonagemJson(c, p), fluxo_caixa = List(p, "fluxo_caixa"), evolucao_patrimonial = List(p, "evolucao_patrimonial"), qtde_empresas = List(p, "empresas").Count };
            };
            handlers["getPersonagemAlertas"] = c => new { alertas = List(c.CurrentPersonagem, "alertas") };
            handlers["getNovidades"] = c => new { alertas = c.World["novidades"] };

            Func<RequestContext, object> inv = c => new { inventario = InventarioJson(c, c.User, c.PathArgs.Length > 0 && c.PathInt(0) > 0 ? "p" + c.PathInt(0) : "p" + c.CurrentPersonagem["id_personagem"]), itens = InventarioJson(c, c.User, "") };
            handlers["getUsuarioInventario"] = inv; handlers["getPersonagemInventario"] = inv;
            handlers["getEmpresaInventario"] = c => new { inventario = InventarioJson(c, c.User, "e" + c.Empresa()["id_empresa"]) };
            handlers["setInventarioItem"] = c =>
            {
                var item = Find(c.World["cosmeticos"], "id_cosmetico", c.PathInt(0), "item-invalido");
                List(c.User, "inventario").Add(new JObject { ["id_inventario_item"] = c.NextId(), ["id_usuario"] = 1, ["quantity"] = c["quantity"], ["quantity_used"] = 0, ["item"] = item.DeepClone() });
                return new { inventario = InventarioJson(c, c.User, "") };
            };
            Func<RequestContext, object> alter = c =>
            {
                var it = Find(c.User["inventario"], "id_inventario_item", c.PathInt(0), "item-invalido");
                if (c["quantity"]?.Type is JTokenType.Integer or JTokenType.Float) it["quantity"] = c["quantity"];
                SetItemEquipado(c, it, c.BodyInt("equipped"), (int?)c["id_personagem"], (int?)c["id_empresa"]);
                return new { };
            };
            handlers["alterInventarioItem"] = alter; handlers["updateInventarioItem"] = alter;
            handlers["updateInventarioItens"] = c =>
            {
                int? idPersonagem = (int?)c["id_personagem"], idEmpresa = (int?)c["id_empresa"];
                foreach (var i in List(c.Body, "itens").Children<JObject>()) SetItemEquipado(c, Find(c.User["inventario"], "id_inventario_item", i["id_inventario_item"], "item-invalido"), (int?)i["equipped"] ?? 0, idPersonagem, idEmpresa);
                var key = idPersonagem != null ? "p" + idPersonagem : "e" + idEmpresa;
                return new { personagem = idPersonagem ?? 0, inventario = InventarioJson(c, c.User, key), itens = InventarioJson(c, c.User, key) };
            };
            handlers["removeInventarioItem"] = c => { Find(c.User["inventario"], "id_inventario_item", c.PathInt(0), "item-invalido").Remove(); return new { }; };

            handlers["getRankingsPersonagens"] = c =>
            {
                var byPat = (c.PathArgs.FirstOrDefault() ?? "").StartsWith("p");
                var list = c.Chars.Select(p => PersonagemJson(c, p)).OrderByDescending(p => (double)p[byPat ? "patrimonio" : "dinheiro"]).ToList();
                return new { personagens = list, rank_personagem = c.Personagem == null ? 0 : list.FindIndex(p => (int)p["id_personagem"] == (int)c.Personagem["id_personagem"]) + 1 };
            };
            handlers["getRankingPersonagemInfo"] = c =>
            {
                var p = c.Chars.FirstOrDefault(p => (int)p["id_personagem"] == c.PathInt(0)) ?? throw new Fail("personagem-invalido");
                return new { personagem = PersonagemJson(c, p), empresas = List(p, "empresas").Children<JObject>().Select(e => EmpresaJson(c, e)) };
            };
            handlers["getRankingEmpresaInfo"] = c =>
            {
                var e = c.Biz.FirstOrDefault(e => (int)e["id_empresa"] == c.PathInt(0)) ?? throw new Fail("empresa-invalida");
                var u = c.Users.First(u => u["personagens"].Children().Any(p => List(p, "empresas").Contains(e)));
                return new { metricas = Metricas(c, e), inventario = InventarioJson(c, u, "e" + e["id_empresa"]) };
            };

            handlers["getDadosLoja"] = c => Json.Merge((JObject)c.World["loja"].DeepClone(), new { saldo = c.User["diamantes"] });
            handlers["getCosmeticosByType"] = c => new
            {
                saldo = c.User["diamantes"],
                itens = c.World["cosmeticos"].Children<JObject>().Where(i => (int)i["id_tipo_cosmetico"] == c.PathInt(0)).Select(i => Json.Merge((JObject)i.DeepClone(), new { user_has = List(c.User, "inventario").Any(x => (int)x["item"]["id_cosmetico"] == (int)i["id_cosmetico"]) ? 1 : 0 }))
            };
            Func<string, Func<RequestContext, object>> buy = kind => c =>
            {
                var item = kind == "c" ? Find(c.World["cosmeticos"], "id_cosmetico", c["id_cosmetico"], "item-invalido") : c.World["loja"].Children<JProperty>().SelectMany(p => p.Value.Children<JObject>()).FirstOrDefault(i => (int?)i["id_item"] == c.BodyInt("id_consumivel")) ?? throw new Fail("item-invalido");
                if ((int?)item["is_real_money"] == 1 || (double)c.User["diamantes"] < (double)item["preco"]) throw new Fail("diamante-insuficiente");
                c.User["diamantes"] = (int)c.User["diamantes"] - (int)(double)item["preco"];
                if (kind == "c") List(c.User, "inventario").Add(new JObject { ["id_inventario_item"] = c.NextId(), ["quantity"] = 1, ["item"] = item.DeepClone() });
                return new { };
            };
            handlers["verificaPersonagemCompraConsumivel"] = buy("i"); handlers["verificaPersonagemCompraCosmetico"] = buy("c");
            handlers["verificaPersonagemInAppPurchase"] = handlers["verificaPersonagemAssinaturaVip"] = c => throw new Fail("nao-pago");
            handlers["getPixInAppProduct"] = handlers["getPixAssinaturaVip"] = c => new { payment_url = "00020126PIX-STAND-IN-" + Guid.NewGuid().ToString("N")[..12].ToUpper() + "-NEVER-PAID" };
            handlers["getPersonagemAssinaturaVip"] = c => Json.Merge((JObject)c.World["vip"].DeepClone(), new { acesso_antecipado = c.User["acesso_antecipado"] ?? 0 });
            handlers["criaRequestAdMob"] = c => { List(c.User, "ads").Add(new JObject { ["id"] = c["admob_ad_id"], ["recompensa"] = c.PathArgs.FirstOrDefault() }); return new { admob_ad_id = c["admob_ad_id"] }; };
            handlers["verificaRecompensaAdMob"] = c =>
            {
                var ad = Find(c.User["ads"], "id", c["admob_ad_id"], "recompensa-invalida"); ad.Remove();
                var p = c.CurrentPersonagem;
                var cash = ((string)ad["recompensa"] ?? "") is "Cash" or "dinheiro";
                if (cash) p["dinheiro"] = (double)p["dinheiro"] + 1000; else p["turnos"] = (int)p["turnos"] + 5;
                p[cash ? "ad_visto_dia_ii" : "ad_visto_dia"] = ((int?)p[cash ? "ad_visto_dia_ii" : "ad_visto_dia"] ?? 0) + 1;
                return c.TurnsAndMoney();
            };
        }

        static JObject PersonagemDoUsuario(RequestContext c, int id) => c.User["personagens"].Children<JObject>().FirstOrDefault(p => (int)p["id_personagem"] == id) ?? throw new Fail("personagem-invalido");
    }
}
