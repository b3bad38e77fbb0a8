/*
 * Sends the real-estate game calls to the server. Each public method turns its arguments into a
 * path under /imob/ and a small JSON body with the user's email plus that call's extra fields,
 * then passes both to Post. Post sends an HTTP POST with the user's access token as a Bearer
 * header and returns the response body as a string, which the caller parses. A 401 makes Post ask
 * GameApi for a new token and send the same request again. Errors while sending come back as fixed
 * strings, not exceptions.
 */
using PriteMex.Helpers;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PriteMex.Api
{
    internal class ImobApi
    {
        /// <summary>
        /// Used only to refresh the token after a 401 response.
        /// </summary>
        GameApi gameApi;

        public ImobApi(GameApi gameApi)
        {
            this.gameApi = gameApi;
        }

        public Task<string> GetImobOfertas(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            return Post(null, usuario, loginHelper, "/imob/getImobOfertas/" + id_empresa, new { email = usuario.email });
        }

        public Task<string> GetImobOfertasCompra(CancellationTokenSource cts, Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int propriedades_personagem)
        {
            // Example: id_empresa 5 and propriedades_personagem 3 post to apiHost +
            // "/imob/getImobOfertasCompra/5" with the body
            // {"email":"...","propriedades_personagem":3}; the anonymous type's property names
            // become the JSON keys.
            return Post(cts, usuario, loginHelper, "/imob/getImobOfertasCompra/" + id_empresa, new { email = usuario.email, propriedades_personagem = propriedades_personagem });
        }

        public Task<string> GetImobOfertasVenda(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            return Post(null, usuario, loginHelper, "/imob/getImobOfertasVenda/" + id_empresa, new { email = usuario.email });
        }

        public Task<string> GetImobOfertasCaptacao(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            return Post(null, usuario, loginHelper, "/imob/getImobOfertasCaptacao/" + id_empresa, new { email = usuario.email });
        }

        public Task<string> GetImobOfertasCorretagem(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            return Post(null, usuario, loginHelper, "/imob/getImobOfertasCorretagem/" + id_empresa, new { email = usuario.email });
        }

        public Task<string> GetImobOfertasCorretagemVisitacoes(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_corretagem)
        {
            return Post(null, usuario, loginHelper, "/imob/getImobOfertasCorretagemVisitacoes/" + id_empresa, new { email = usuario.email, id_corretagem = id_corretagem });
        }

        public Task<string> GetImobOfertasDisputando(CancellationTokenSource cts, Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            return Post(cts, usuario, loginHelper, "/imob/getImobOfertasDisputando/" + id_empresa, new { email = usuario.email });
        }

        /// <summary>
        /// The path carries the auction id here, where most of the other calls carry the company
        /// id.
        /// </summary>
        public Task<string> GetImobLeilao(CancellationTokenSource cts, Models.Usuario usuario, LoginHelper loginHelper, int id_leilao)
        {
            return Post(cts, usuario, loginHelper, "/imob/getImobLeilao/" + id_leilao, new { email = usuario.email });
        }

        public Task<string> GetImobAtivos(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            return Post(null, usuario, loginHelper, "/imob/getImobAtivos/" + id_empresa, new { email = usuario.email });
        }

        public Task<string> GetImobImoveis(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            return Post(null, usuario, loginHelper, "/imob/getImobImoveis/" + id_empresa, new { email = usuario.email });
        }

        public Task<string> ImobComprarPropriedadePersonagem(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_ativo)
        {
            return Post(null, usuario, loginHelper, "/imob/imobComprarPropriedadePersonagem/" + id_empresa, new { email = usuario.email, id_ativo = id_ativo });
        }

        public Task<string> SetImobOfertaVenda(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_ativo, double preco_venda)
        {
            return Post(null, usuario, loginHelper, "/imob/setImobOfertaVenda/" + id_empresa, new { email = usuario.email, id_ativo = id_ativo, preco_venda = preco_venda });
        }

        /// <summary>
        /// The company id goes in the path and the auction id in the body, unlike GetImobLeilao,
        /// which puts the auction id in the path.
        /// </summary>
        public Task<string> SetImobLeilaoLance(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_leilao, double vr_lance)
        {
            return Post(null, usuario, loginHelper, "/imob/setImobLeilaoLance/" + id_empresa, new { email = usuario.email, id_leilao = id_leilao, vr_lance = vr_lance });
        }

        public Task<string> SetImobOfertaCaptacao(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_residencia, bool avaliar)
        {
            return Post(null, usuario, loginHelper, "/imob/setImobOfertaCaptacao/" + id_empresa, new { email = usuario.email, id_residencia = id_residencia, avaliar = avaliar });
        }

        public Task<string> SetImobAceitarCaptacao(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_residencia)
        {
            return Post(null, usuario, loginHelper, "/imob/setImobAceitarCaptacao/" + id_empresa, new { email = usuario.email, id_residencia = id_residencia });
        }

        public Task<string> SetImobCorretagemRealizarVisitacao(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_corretagem, int id_visitacao)
        {
            return Post(null, usuario, loginHelper, "/imob/setImobCorretagemRealizarVisitacao/" + id_empresa, new { email = usuario.email, id_corretagem = id_corretagem, id_visitacao = id_visitacao });
        }

        // Mesmo corpo de cada chamada da BankApi: POST com o token, renova o token uma vez em 401
        private async Task<string> Post(CancellationTokenSource cts, Models.Usuario usuario, LoginHelper loginHelper, string path, object body)
        {
            try
            {
                // A new client is made for each request and disposed, together with its native
                // handler, when the block ends; a retry builds its own client.
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    // The token is read when the request is built, so a retry after a refresh
                    // sends whatever token usuario holds at that moment.
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(body);

                    string URL = ApiHelper.apiHost + path;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        // Without a source the request cannot be cancelled. With one, cancelling
                        // makes SendAsync throw, and the catch below turns that into the error
                        // string.
                        var response = cts != null ? await WC.SendAsync(req, cts.Token) : await WC.SendAsync(req);
                        // Only 401 gets special handling; any other status, 500 included, falls
                        // through and its body is returned like a normal answer.
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                // The same path and body are sent again through a nested Post,
                                // waited on through Result. If that retry also gets a 401, it asks
                                // for another refresh, so the chain stops only at a non-401 answer
                                // or a failed refresh.
                                return Post(cts, usuario, loginHelper, path, body).Result;
                            }
                            // Callers get this string in place of a server body when the token
                            // could not be renewed.
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from building, sending or reading the request ends here,
                // cancellation included.
                return "{retorno:\"error\"}";
            }
        }
    }
}
