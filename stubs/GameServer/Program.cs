// A plain stand-in of the game's server (not the game): the paths the client calls, answered from state in memory seeded from world.json.
using Newtonsoft.Json.Linq;
using PriteMex.GameServer;

GameServer.Build(args).Run();

namespace PriteMex.GameServer
{
    public class Fail(string word, JObject extra = null) : Exception(word) { public JObject Extra = extra; }

    public class C
    {
        public JObject W, U, P, B; public string[] A;
        public JToken this[string k] => B[k];
        public int N(int i) => i < A.Length && int.TryParse(A[i], out var v) ? v : 0;
        public int I(string k) => (int?)B[k] ?? 0;
        public double V(string k) => (double?)B[k] ?? 0;
        public IEnumerable<JObject> Users => W["users"].Children<JObject>();
        public IEnumerable<JObject> Chars => Users.SelectMany(u => u["personagens"].Children<JObject>());
        public IEnumerable<JObject> Biz => Chars.SelectMany(p => G.L(p, "empresas").Children<JObject>());
        public JObject Pj => P ?? throw new Fail("personagem-invalido");
        public JObject E(int i = 0) => G.L(Pj, "empresas").Children<JObject>().FirstOrDefault(e => (int)e["id_empresa"] == (i < A.Length ? N(i) : I("id_empresa"))) ?? throw new Fail("empresa-invalida");
        public JObject R(int i = 0) => G.L(Pj, "redes").Children<JObject>().FirstOrDefault(r => (int)r["id_rede"] == (i < A.Length ? N(i) : I("id_rede"))) ?? throw new Fail("rede-invalida");
        public IEnumerable<JObject> Units(JObject r) => r["empresas_ids"].Select(id => G.L(Pj, "empresas").Children<JObject>().First(e => (int)e["id_empresa"] == (int)id));
        public int Id() => (int)(W["seq"] = (int)W["seq"] + 1);
        public JObject Pay(double money, JObject src = null, int turns = 1)
        {
            src ??= Pj;
            if ((int)Pj["turnos"] < turns) throw new Fail("turno-insuficiente");
            if (money > 0 && (double)src["dinheiro"] < money - 1e-6) throw new Fail("dinheiro-insuficiente");
            Pj["turnos"] = (int)Pj["turnos"] - turns; src["dinheiro"] = (double)src["dinheiro"] - money;
            if (money != 0) G.L(src, "fluxo_caixa").Add(JObject.FromObject(new { rodada = (int)W["rodada"], descricao = "Operation", valor = -money, tipo = money > 0 ? "D" : "C", datareg = DateTime.UtcNow }));
            return T(src);
        }
        public JObject T(JObject src = null) => new() { ["turnos"] = Pj["turnos"], ["dinheiro"] = (src ?? Pj)["dinheiro"] };
    }

    public static class G
    {
        public static JArray L(JToken o, string k) => (JArray)(o[k] ??= new JArray());
        public static JObject Find(JToken a, string k, object v, string err = "oferta-invalida") => a?.Children<JObject>().FirstOrDefault(x => x[k]?.ToString() == v?.ToString()) ?? throw new Fail(err);
        public static JObject Strip(JObject o) => new(o.Properties().Where(p => p.Value.Type is not (JTokenType.Array or JTokenType.Object)).Select(p => new JProperty(p)));
        public static JObject Merge(JObject a, object b) { a.Merge(b is JObject j ? j : JObject.FromObject(b)); return a; }
        public static JArray Group(IEnumerable<JObject> items, string listName) => new(items.GroupBy(x => (int?)x["rodada_vencto"] ?? 0).OrderBy(g => g.Key).Select(g => new JObject { ["rodada_vencto"] = g.Key, [listName] = new JArray(g) }));
    }

    public static partial class GameServer
    {
        static readonly string[] Open = ["loginEmail", "cadastroEmail", "loginGuest", "redefinirSenha", "tryRefreshToken"];

        public static WebApplication Build(string[] args, string world = null)
        {
            var app = WebApplication.Create(args);
            var W = JObject.Parse(File.ReadAllText(world ?? Path.Combine(AppContext.BaseDirectory, "world.json")));
            foreach (var e in W["users"].SelectMany(u => u["personagens"]).SelectMany(p => G.L(p, "empresas")).Cast<JObject>())
            {
                e["estruturas"] ??= W["estruturas"].DeepClone(); e["formas_pagto"] ??= W["tipos_pagto"].DeepClone();
                e["areas_venda"] ??= (int)e["id_segmento"] == 1 ? W["areas_venda"].DeepClone() : new JArray();
            }
            var tokens = new Dictionary<string, (string email, bool refresh)>();
            var H = Handlers(tokens);
            app.MapMethods("/{area}/{name}/{**rest}", ["GET", "POST"], async (HttpContext h, string name, string rest) =>
            {
                var text = await new StreamReader(h.Request.Body).ReadToEndAsync();
                lock (W)
                {
                    if (!H.TryGetValue(name, out var f)) return Results.NotFound();
                    var c = new C { W = W, A = (rest ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries), B = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text) };
                    var auth = h.Request.Headers.Authorization.ToString();
                    if (auth.StartsWith("Bearer ") && tokens.TryGetValue(auth[7..], out var t) && t.refresh == (name == "tryRefreshToken"))
                        c.U = c.Users.FirstOrDefault(u => (string)u["email"] == t.email);
                    if (c.U == null && !Open.Contains(name) || name == "tryRefreshToken" && c.U == null) return Results.Unauthorized();
                    c.P = c.U?["personagens"].Children<JObject>().FirstOrDefault(p => (int)p["id_personagem"] == ((int?)c.U["atual"] ?? 0));
                    JObject o;
                    try { var r = f(c); o = r as JObject ?? JObject.FromObject(r ?? new { }); }
                    catch (Fail e) { o = new JObject { ["retorno"] = e.Message }; if (e.Extra != null) o.Merge(e.Extra); }
                    if (o["retorno"] == null) o.AddFirst(new JProperty("retorno", "ok"));
                    return Results.Text(o.ToString(Newtonsoft.Json.Formatting.None), "application/json");
                }
            });
            return app;
        }
    }
}
