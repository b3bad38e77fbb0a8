// A plain stand-in of the game's server (not the game): accounts, characters, inventory, rankings, store and ads.
using Newtonsoft.Json.Linq;
using static PriteMex.GameServer.G;

namespace PriteMex.GameServer
{
    public static partial class GameServer
    {
        static JObject Session(C c, Dictionary<string, (string, bool)> tokens, JObject u)
        {
            string a = "a" + Guid.NewGuid().ToString("N"), r = "r" + Guid.NewGuid().ToString("N");
            tokens[a] = ((string)u["email"], false); tokens[r] = ((string)u["email"], true);
            c.U = u; c.P = u["personagens"].Children<JObject>().FirstOrDefault(p => (int)p["id_personagem"] == ((int?)u["atual"] ?? 0));
            return new JObject { ["access_token"] = a, ["refresh_token"] = r, ["email"] = u["email"], ["usuario"] = u["usuario"], ["rodada"] = c.W["rodada"], ["acesso_antecipado"] = u["acesso_antecipado"] ?? 0, ["personagem"] = c.P == null ? null : Pers(c, c.P) };
        }

        static JArray Inv(C c, JObject owner, string key) => new(L(owner, "inventario").Children<JObject>().Select(i => { var x = (JObject)i.DeepClone(); x["equipped"] = (string)i["em"] == key ? 1 : 0; x.Remove("em"); return x; }));

        static double Patrimonio(JObject p) => (double)p["dinheiro"] + L(p, "empresas").Sum(e => (double)e["dinheiro"] + ((double?)e["valuation"] ?? 0)) + L(p, "redes").Sum(r => (double)r["dinheiro"]) + L(p, "propriedades").Sum(a => (double?)a["vr_compra"] ?? 0);

        // a business's metrics from its own state: rounds since founding, sales reports and receivables less bills; an overdue bill lowers the score
        static JObject Metricas(C c, JObject e)
        {
            int rodada = (int)c.W["rodada"], n = rodada - ((int?)e["rodada_fundacao"] ?? rodada) + 1;
            double receita = L(e, "relatorios").Sum(r => (double)r["vr_total_venda"]) + L(e, "contas_a_receber").Sum(x => (double)x["valor"]), contas = L(e, "contas_a_pagar").Concat(L(e, "contas_pagas")).Sum(x => (double)x["valor"]);
            return JObject.FromObject(new { tempo_atividade = n, receita_media = receita / n, lucro_medio = (receita - contas) / n, score_credito = 500 + 15 * (n - 1) - 50 * L(e, "contas_a_pagar").Count(x => (int)x["rodada_vencto"] < rodada) });
        }
        static JObject Pers(C c, JObject p)
        {
            var u = c.Users.First(u => u["personagens"].Contains(p));
            var o = Strip(p); o["patrimonio"] = Patrimonio(p); o["aposentadoria"] = p["aposentadoria"]; o["usuario"] = u["usuario"]; o["inventario"] = Inv(c, u, "p" + p["id_personagem"]);
            var all = c.Chars.ToList();
            o["rank_dinheiro"] = all.Count(x => (double)x["dinheiro"] > (double)p["dinheiro"]) + 1;
            o["rank_patrimonio"] = all.Count(x => Patrimonio(x) > Patrimonio(p)) + 1;
            return o;
        }

        static JObject Emp(C c, JObject e) { var o = Strip(e); o["qtde_funcionarios"] = L(e, "funcionarios").Count; return o; }

        static JObject SetInv(C c, JObject item, int equipped, int? idp, int? ide)
        {
            string key = idp != null ? "p" + idp : ide != null ? "e" + ide : null;
            if (equipped == 1 && key != null)
            {
                foreach (var o in L(c.U, "inventario").Children<JObject>().Where(o => (string)o["em"] == key && (int)o["item"]["id_tipo_cosmetico"] == (int)item["item"]["id_tipo_cosmetico"])) o["em"] = null;
                item["em"] = key;
            }
            else if (equipped == 0 && (key == null || (string)item["em"] == key)) item["em"] = null;
            return item;
        }

        static void AddAccounts(Dictionary<string, Func<C, object>> H, Dictionary<string, (string, bool)> tokens)
        {
            H["cadastroEmail"] = c =>
            {
                string email = ((string)c["email"] ?? "").Trim().ToLower(), nome = ((string)c["usuario"] ?? "").Trim();
                if (!email.Contains('@')) throw new Fail("invalid-email");
                if (c.Users.Any(u => (string)u["email"] == email)) throw new Fail("email-existe");
                if (c.Users.Any(u => (string)u["usuario"] == nome)) throw new Fail("usuario-existe");
                var u = new JObject { ["email"] = email, ["senha"] = c["senha"], ["usuario"] = nome, ["is_guest"] = 0, ["diamantes"] = 0, ["personagens"] = new JArray(), ["inventario"] = new JArray() };
                L(c.W, "users").Add(u);
                return Session(c, tokens, u);
            };
            H["loginEmail"] = c =>
            {
                var u = c.Users.FirstOrDefault(u => (string)u["email"] == ((string)c["email"] ?? "").Trim().ToLower() && (string)u["senha"] == (string)c["senha"]);
                return u == null ? throw new Fail("unauthorized") : Session(c, tokens, u);
            };
            H["loginGuest"] = c =>
            {
                var serial = (string)c["serial_device"] ?? "device";
                var u = c.Users.FirstOrDefault(u => (string)u["serial"] == serial && (int)u["is_guest"] == 1);
                if (u == null)
                {
                    var n = c.Id();
                    L(c.W, "users").Add(u = new JObject { ["email"] = $"guest{n}@pritemex.test", ["senha"] = serial, ["serial"] = serial, ["usuario"] = $"Guest{n}", ["is_guest"] = 1, ["diamantes"] = 0, ["personagens"] = new JArray(), ["inventario"] = new JArray() });
                }
                return Session(c, tokens, u);
            };
            H["redefinirSenha"] = c => c.Users.Any(u => (string)u["email"] == ((string)c["email"] ?? "").Trim().ToLower()) ? new { } : throw new Fail("invalid-email");
            H["tryRefreshToken"] = c => { var s = Session(c, tokens, c.U); return new { access_token = s["access_token"], refresh_token = s["refresh_token"] }; };

            H["criarPersonagem"] = c =>
            {
                if (string.IsNullOrWhiteSpace((string)c["nome"])) throw new Fail("nome-invalido");
                var p = (JObject)c.W["novo_personagem"].DeepClone();
                p["id_personagem"] = c.Id(); p["nome"] = c["nome"]; p["sobrenome"] = c["sobrenome"];
                L(c.U, "personagens").Add(p); c.U["atual"] = p["id_personagem"]; c.P = p;
                return new { personagem = Pers(c, p) };
            };
            H["getPersonagens"] = c => new { personagens = c.U["personagens"].Children<JObject>().Select(p => Pers(c, p)) };
            H["deletarPersonagem"] = c =>
            {
                find(c, c.I("id_personagem")).Remove();
                if ((int?)c.U["atual"] == c.I("id_personagem")) c.U["atual"] = c.U["personagens"].FirstOrDefault()?["id_personagem"];
                return new { };
            };
            H["aposentarPersonagem"] = c =>
            {
                var p = c.Pj; var m = new { tempo_atividade = (int)c.W["rodada"], receita_media = L(p, "empresas").Sum(e => (double)e["dinheiro"]), lucro_medio = 0.0, score_credito = 500 };
                if (c.I("aceite") == 1) { p.Remove(); c.U["atual"] = c.U["personagens"].FirstOrDefault()?["id_personagem"]; c.U["diamantes"] = (int)c.U["diamantes"] + ((int?)p["aposentadoria"]?["valor_premio"] ?? 0); }
                else if (p["aposentadoria"] is JObject a) a["aceite"] = 0;
                return new { metricas = m };
            };
            H["getDadosPersonagem"] = c =>
            {
                var p = find(c, c.N(0)); c.U["atual"] = p["id_personagem"]; c.P = p;
                return new { rodada = c.W["rodada"], acesso_antecipado = c.U["acesso_antecipado"] ?? 0, personagem = Pers(c, p), fluxo_caixa = L(p, "fluxo_caixa"), evolucao_patrimonial = L(p, "evolucao_patrimonial"), qtde_empresas = L(p, "empresas").Count };
            };
            H["getPersonagemAlertas"] = c => new { alertas = L(c.Pj, "alertas") };
            H["getNovidades"] = c => new { alertas = c.W["novidades"] };

            Func<C, object> inv = c => new { inventario = Inv(c, c.U, c.A.Length > 0 && c.N(0) > 0 ? "p" + c.N(0) : "p" + c.Pj["id_personagem"]), itens = Inv(c, c.U, "") };
            H["getUsuarioInventario"] = inv; H["getPersonagemInventario"] = inv;
            H["getEmpresaInventario"] = c => new { inventario = Inv(c, c.U, "e" + c.E()["id_empresa"]) };
            H["setInventarioItem"] = c =>
            {
                var item = Find(c.W["cosmeticos"], "id_cosmetico", c.N(0), "item-invalido");
                L(c.U, "inventario").Add(new JObject { ["id_inventario_item"] = c.Id(), ["id_usuario"] = 1, ["quantity"] = c["quantity"], ["quantity_used"] = 0, ["item"] = item.DeepClone() });
                return new { inventario = Inv(c, c.U, "") };
            };
            Func<C, object> alter = c =>
            {
                var it = Find(c.U["inventario"], "id_inventario_item", c.N(0), "item-invalido");
                if (c["quantity"]?.Type is JTokenType.Integer or JTokenType.Float) it["quantity"] = c["quantity"];
                SetInv(c, it, c.I("equipped"), (int?)c["id_personagem"], (int?)c["id_empresa"]);
                return new { };
            };
            H["alterInventarioItem"] = alter; H["updateInventarioItem"] = alter;
            H["updateInventarioItens"] = c =>
            {
                int? idp = (int?)c["id_personagem"], ide = (int?)c["id_empresa"];
                foreach (var i in L(c.B, "itens").Children<JObject>()) SetInv(c, Find(c.U["inventario"], "id_inventario_item", i["id_inventario_item"], "item-invalido"), (int?)i["equipped"] ?? 0, idp, ide);
                var key = idp != null ? "p" + idp : "e" + ide;
                return new { personagem = idp ?? 0, inventario = Inv(c, c.U, key), itens = Inv(c, c.U, key) };
            };
            H["removeInventarioItem"] = c => { Find(c.U["inventario"], "id_inventario_item", c.N(0), "item-invalido").Remove(); return new { }; };

            H["getRankingsPersonagens"] = c =>
            {
                var byPat = (c.A.FirstOrDefault() ?? "").StartsWith("p");
                var list = c.Chars.Select(p => Pers(c, p)).OrderByDescending(p => (double)p[byPat ? "patrimonio" : "dinheiro"]).ToList();
                return new { personagens = list, rank_personagem = c.P == null ? 0 : list.FindIndex(p => (int)p["id_personagem"] == (int)c.P["id_personagem"]) + 1 };
            };
            H["getRankingPersonagemInfo"] = c =>
            {
                var p = c.Chars.FirstOrDefault(p => (int)p["id_personagem"] == c.N(0)) ?? throw new Fail("personagem-invalido");
                return new { personagem = Pers(c, p), empresas = L(p, "empresas").Children<JObject>().Select(e => Emp(c, e)) };
            };
            H["getRankingEmpresaInfo"] = c =>
            {
                var e = c.Biz.FirstOrDefault(e => (int)e["id_empresa"] == c.N(0)) ?? throw new Fail("empresa-invalida");
                var u = c.Users.First(u => u["personagens"].Children().Any(p => L(p, "empresas").Contains(e)));
                return new { metricas = Metricas(c, e), inventario = Inv(c, u, "e" + e["id_empresa"]) };
            };

            H["getDadosLoja"] = c => G.Merge((JObject)c.W["loja"].DeepClone(), new { saldo = c.U["diamantes"] });
            H["getCosmeticosByType"] = c => new
            {
                saldo = c.U["diamantes"],
                itens = c.W["cosmeticos"].Children<JObject>().Where(i => (int)i["id_tipo_cosmetico"] == c.N(0)).Select(i => G.Merge((JObject)i.DeepClone(), new { user_has = L(c.U, "inventario").Any(x => (int)x["item"]["id_cosmetico"] == (int)i["id_cosmetico"]) ? 1 : 0 }))
            };
            Func<string, Func<C, object>> buy = kind => c =>
            {
                var item = kind == "c" ? Find(c.W["cosmeticos"], "id_cosmetico", c["id_cosmetico"], "item-invalido") : c.W["loja"].Children<JProperty>().SelectMany(p => p.Value.Children<JObject>()).FirstOrDefault(i => (int?)i["id_item"] == c.I("id_consumivel")) ?? throw new Fail("item-invalido");
                if ((int?)item["is_real_money"] == 1 || (double)c.U["diamantes"] < (double)item["preco"]) throw new Fail("diamante-insuficiente");
                c.U["diamantes"] = (int)c.U["diamantes"] - (int)(double)item["preco"];
                if (kind == "c") L(c.U, "inventario").Add(new JObject { ["id_inventario_item"] = c.Id(), ["quantity"] = 1, ["item"] = item.DeepClone() });
                return new { };
            };
            H["verificaPersonagemCompraConsumivel"] = buy("i"); H["verificaPersonagemCompraCosmetico"] = buy("c");
            H["verificaPersonagemInAppPurchase"] = H["verificaPersonagemAssinaturaVip"] = c => throw new Fail("nao-pago");
            H["getPixInAppProduct"] = H["getPixAssinaturaVip"] = c => new { payment_url = "00020126PIX-STAND-IN-" + Guid.NewGuid().ToString("N")[..12].ToUpper() + "-NEVER-PAID" };
            H["getPersonagemAssinaturaVip"] = c => G.Merge((JObject)c.W["vip"].DeepClone(), new { acesso_antecipado = c.U["acesso_antecipado"] ?? 0 });
            H["criaRequestAdMob"] = c => { L(c.U, "ads").Add(new JObject { ["id"] = c["admob_ad_id"], ["recompensa"] = c.A.FirstOrDefault() }); return new { admob_ad_id = c["admob_ad_id"] }; };
            H["verificaRecompensaAdMob"] = c =>
            {
                var ad = Find(c.U["ads"], "id", c["admob_ad_id"], "recompensa-invalida"); ad.Remove();
                var p = c.Pj;
                var cash = ((string)ad["recompensa"] ?? "") is "Cash" or "dinheiro";
                if (cash) p["dinheiro"] = (double)p["dinheiro"] + 1000; else p["turnos"] = (int)p["turnos"] + 5;
                p[cash ? "ad_visto_dia_ii" : "ad_visto_dia"] = ((int?)p[cash ? "ad_visto_dia_ii" : "ad_visto_dia"] ?? 0) + 1;
                return c.T();
            };
        }

        static JObject find(C c, int id) => c.U["personagens"].Children<JObject>().FirstOrDefault(p => (int)p["id_personagem"] == id) ?? throw new Fail("personagem-invalido");
    }
}
