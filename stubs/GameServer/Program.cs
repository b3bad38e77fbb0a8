// A plain stand-in of the game's server (not the game): the paths the client calls, answered from state in memory seeded from world.json.
using Newtonsoft.Json.Linq;
using PriteMex.GameServer;

GameServer.Build(args).Run();

namespace PriteMex.GameServer
{
    public class Fail(string word, JObject extra = null) : Exception(word) { public JObject Extra = extra; }

    public class RequestContext
    {
        public JObject World, User, Personagem, Body; public string[] PathArgs;
        public JToken this[string key] => Body[key];
        public int PathInt(int index) => index < PathArgs.Length && int.TryParse(PathArgs[index], out var v) ? v : 0;
        public int BodyInt(string key) => (int?)Body[key] ?? 0;
        public double BodyDouble(string key) => (double?)Body[key] ?? 0;
        public IEnumerable<JObject> Users => World["users"].Children<JObject>();
        public IEnumerable<JObject> Chars => Users.SelectMany(u => u["personagens"].Children<JObject>());
        public IEnumerable<JObject> Biz => Chars.SelectMany(p => Json.List(p, "empresas").Children<JObject>());
        public JObject CurrentPersonagem => Personagem ?? throw new Fail("personagem-invalido");
        public JObject Empresa(int pathIndex = 0) => Json.List(CurrentPersonagem, "empresas").Children<JObject>().FirstOrDefault(e => (int)e["id_empresa"] == (pathIndex < PathArgs.Length ? PathInt(pathIndex) : BodyInt("id_empresa"))) ?? throw new Fail("empresa-invalida");
        public JObject Rede(int pathIndex = 0) => Json.List(CurrentPersonagem, "redes").Children<JObject>().FirstOrDefault(r => (int)r["id_rede"] == (pathIndex < PathArgs.Length ? PathInt(pathIndex) : BodyInt("id_rede"))) ?? throw new Fail("rede-invalida");
        public IEnumerable<JObject> Units(JObject rede) => rede["empresas_ids"].Select(id => Json.List(CurrentPersonagem, "empresas").Children<JObject>().First(e => (int)e["id_empresa"] == (int)id));
        public int NextId() => (int)(World["seq"] = (int)World["seq"] + 1);
        public JObject Pay(double money, JObject src = null, int turns = 1)
        {
            src ??= CurrentPersonagem;
            if ((int)CurrentPersonagem["turnos"] < turns) throw new Fail("turno-insuficiente");
            if (money > 0 && (double)src["dinheiro"] < money - 1e-6) throw new Fail("dinheiro-insuficiente");
            CurrentPersonagem["turnos"] = (int)CurrentPersonagem["turnos"] - turns; src["dinheiro"] = (double)src["dinheiro"] - money;
            if (money != 0) Json.List(src, "fluxo_caixa").Add(JObject.FromObject(new { rodada = (int)World["rodada"], descricao = "Operation", valor = -money, tipo = money > 0 ? "D" : "C", datareg = DateTime.UtcNow }));
            return TurnsAndMoney(src);
        }
        public JObject TurnsAndMoney(JObject src = null) => new() { ["turnos"] = CurrentPersonagem["turnos"], ["dinheiro"] = (src ?? CurrentPersonagem)["dinheiro"] };
    }

    public static class Json
    {
        public static JArray List(JToken owner, string key) => (JArray)(owner[key] ??= new JArray());
        public static JObject Find(JToken list, string key, object value, string err = "oferta-invalida") => list?.Children<JObject>().FirstOrDefault(x => x[key]?.ToString() == value?.ToString()) ?? throw new Fail(err);
        public static JObject Strip(JObject item) => new(item.Properties().Where(p => p.Value.Type is not (JTokenType.Array or JTokenType.Object)).Select(p => new JProperty(p)));
        public static JObject Merge(JObject target, object extra) { target.Merge(extra is JObject json ? json : JObject.FromObject(extra)); return target; }
        public static JArray Group(IEnumerable<JObject> items, string listName) => new(items.GroupBy(x => (int?)x["rodada_vencto"] ?? 0).OrderBy(g => g.Key).Select(g => new JObject { ["rodada_vencto"] = g.Key, [listName] = new JArray(g) }));
    }

    public static partial class GameServer
    {
        static readonly string[] Open = ["loginEmail", "cadastroEmail", "loginGuest", "redefinirSenha", "tryRefreshToken"];

        public static WebApplication Build(string[] args, string world = null)
        {
            var app = WebApplication.Create(args);
            var state = JObject.Parse(File.ReadAllText(world ?? Path.Combine(AppContext.BaseDirectory, "world.json")));
            foreach (var e in state["users"].SelectMany(u => u["personagens"]).SelectMany(p => Json.List(p, "empresas")).Cast<JObject>())
            {
                e["estruturas"] ??= state["estruturas"].DeepClone(); e["formas_pagto"] ??= state["tipos_pagto"].DeepClone();
                e["areas_venda"] ??= (int)e["id_segmento"] == 1 ? state["areas_venda"].DeepClone() : new JArray();
            }
            var tokens = new Dictionary<string, (string email, bool refresh)>();
            var handlers = Handlers(tokens);
            app.MapMethods("/{area}/{name}/{**rest}", ["GET", "POST"], async (HttpContext http, string name, string rest) =>
            {
                var text = await new StreamReader(http.Request.Body).ReadToEndAsync();
                lock (state)
                {
                    if (!handlers.TryGetValue(name, out var handler)) return Results.NotFound();
                    var c = new RequestContext { World = state, PathArgs = (rest ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries), Body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text) };
                    var auth = http.Request.Headers.Authorization.ToString();
                    if (auth.StartsWith("Bearer ") && tokens.TryGetValue(auth[7..], out var token) && token.refresh == (name == "tryRefreshToken"))
                        c.User = c.Users.FirstOrDefault(u => (string)u["email"] == token.email);
                    if (c.User == null && !Open.Contains(name) || name == "tryRefreshToken" && c.User == null) return Results.Unauthorized();
                    c.Personagem = c.User?["personagens"].Children<JObject>().FirstOrDefault(p => (int)p["id_personagem"] == ((int?)c.User["atual"] ?? 0));
                    JObject reply;
                    try { var result = handler(c); reply = result as JObject ?? JObject.FromObject(result ?? new { }); }
                    catch (Fail e) { reply = new JObject { ["retorno"] = e.Message }; if (e.Extra != null) reply.Merge(e.Extra); }
                    if (reply["retorno"] == null) reply.AddFirst(new JProperty("retorno", "ok"));
                    return Results.Text(reply.ToString(Newtonsoft.Json.Formatting.None), "application/json");
                }
            });
            return app;
        }
    }
}
