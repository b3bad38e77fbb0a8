/*
 * Core client for the game server. It holds the app's Basic credentials for the routes used before
 * a user token exists (password reset, guest and e-mail login, sign-up). It also provides
 * TryRefreshToken, which each Bearer-authenticated call in GameApi and BankApi uses after a 401.
 * The authenticated methods post usuario.email plus call-specific fields to "/game/..." routes,
 * refresh and re-run themselves on a 401, and return the raw response body. TryRefreshToken writes
 * the new access and refresh tokens into the Usuario and saves it through LoginHelper, so retries
 * pick up the new token. Failures come back as strings with retorno "unauthorized" or "error"
 * rather than as exceptions.
 */
using PriteMex.Helpers;
using PriteMex.Models;
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace PriteMex.Api
{
    partial class GameApi
    {
        /// <summary>
        /// Base64 of "clientId:clientSecret", the Basic Authorization payload used by
        /// RedefinirSenha, LoginGuest, LoginEmail and CadastroEmail.
        /// </summary>
        private string credentials;
        /// <summary>
        /// Builds the credentials once; the instance holds no other state, so the token data lives
        /// only in the Usuario objects passed in.
        /// </summary>
        public GameApi()
        {
            var clientId = "YOUR_API_CLIENT_ID";
            var clientSecret = "YOUR_API_CLIENT_SECRET";
            this.credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(clientId + ":" + clientSecret));
        }
        /// <summary>
        /// Exchanges the refresh token for a new token pair and reports the outcome as a bool. It
        /// blocks on the send and on the body read, so the async callers use it without awaiting.
        /// Example: a reply {"retorno":"ok","access_token":"A2","refresh_token":"R2"} sets
        /// usuario.accessToken to A2 and usuario.refreshToken to R2, then returns true.
        /// </summary>
        public bool TryRefreshToken(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                // Builds the handler with a TLSConfig, as all calls in this part of GameApi do.
                // The BankApi and inventory calls use the parameterless handler instead.
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    // The refresh token, not the access token, is the Bearer credential for this
                    // route.
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.refreshToken);
                    var _Uri = ApiHelper.apiHost + "/game/tryRefreshToken";
                    // A GET with no body: the user is identified only by the refresh token in the
                    // header.
                    using (var request = new HttpRequestMessage(HttpMethod.Get, _Uri))
                    {
                        // Not awaited: response is a Task, and each .Result below blocks until it
                        // finishes.
                        var response = _WClient.SendAsync(request);
                        // The body is read before the status check, so it is fetched even for a
                        // 401 whose content is then discarded.
                        var resultContent = response.Result.Content.ReadAsStringAsync().Result; 
                        // A 401 here means the refresh token itself was refused. Returning false
                        // makes the callers stop with "unauthorized" instead of trying again.
                        if (((int)response.Result.StatusCode) == 401)
                        {
                            return false;
                        }

                        // The template values only fix the field names and types; Newtonsoft fills
                        // the three fields from the body by name.
                        var definition = new
                        {
                            retorno = "",
                            access_token = "",
                            refresh_token = "",
                        };
                        var jsonAPIResultObj = JsonConvert.DeserializeAnonymousType(resultContent, definition);
                        // Only an exact, case-sensitive "ok" counts as success. Any other value
                        // reaches the else branch, whose exception the catch below turns into
                        // false.
                        if (jsonAPIResultObj.retorno == "ok")
                        {
                            // Both tokens are replaced, so the refresh token stored here is the
                            // one any later refresh will send.
                            usuario.accessToken = jsonAPIResultObj.access_token;
                            usuario.refreshToken = jsonAPIResultObj.refresh_token;
                            // Saves the updated user through LoginHelper, with the second argument
                            // true, before returning. The new tokens are therefore stored before
                            // the caller retries.
                            loginHelper.SetUsuario(usuario, true);
                            return true;
                        } 
                        else { throw new Exception("Invalid API return."); }  
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers the "Invalid API return." exception, a body that cannot be parsed and any
                // transport failure wrapped by .Result, all reported as false.
                return false;
            }
        }
        /// <summary>
        /// Asks the server to reset the password for the given e-mail, authenticating with the
        /// app's Basic credentials. There is no 401 branch, so each status comes back as the raw
        /// body.
        /// </summary>
        public async Task<string> RedefinirSenha(string email)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                    var json = JsonConvert.SerializeObject(new { email = email });
                    var _Uri = ApiHelper.apiHost + "/game/redefinirSenha";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Logs in by device serial using the Basic credentials. Cancelling cts makes SendAsync
        /// throw, which the catch reports as the "error" string. A null cts ends the same way,
        /// because cts.Token is read inside the try.
        /// </summary>
        public async Task<string> LoginGuest(String serial_device, System.Threading.CancellationTokenSource cts)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                    var json = JsonConvert.SerializeObject(new { serial_device = serial_device });
                    var _Uri = ApiHelper.apiHost + "/game/loginGuest";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        // The token is passed only to the send; the body read that follows does
                        // not observe it.
                        var response = await _WClient.SendAsync(request, cts.Token);
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Same flow as LoginGuest, with e-mail and password in the body. The response comes back
        /// unparsed, so reading tokens from it is left to the caller.
        /// </summary>
        public async Task<string> LoginEmail(String email, String senha, System.Threading.CancellationTokenSource cts)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                    var json = JsonConvert.SerializeObject(new { email = email, senha = senha });
                    var _Uri = ApiHelper.apiHost + "/game/loginEmail";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request, cts.Token);
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Registers an account. Here usuario is a plain name string, not the Usuario model, and
        /// serial is sent alongside the e-mail and password under the same Basic credentials.
        /// </summary>
        public async Task<string> CadastroEmail(String usuario, String email, String senha, String serial, System.Threading.CancellationTokenSource cts)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                    var json = JsonConvert.SerializeObject(new { usuario = usuario, email = email, senha = senha, serial = serial });
                    var _Uri = ApiHelper.apiHost + "/game/cadastroEmail";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request, cts.Token);
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Creates a character from nome and sobrenome for the logged-in user, using the shared
        /// pattern of a Bearer header and a refresh followed by a re-run on a 401.
        /// </summary>
        public async Task<string> CriarPersonagem(Usuario usuario, LoginHelper loginHelper, String nome, String sobrenome)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email, nome = nome, sobrenome = sobrenome });
                    var _Uri = ApiHelper.apiHost + "/game/criarPersonagem";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        // The status is compared as an int; any other failing status is not
                        // handled here and returns its body below.
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // Runs again with the same names; usuario now holds the refreshed
                                // access token, which the new call puts in its header.
                                return CriarPersonagem(usuario, loginHelper, nome, sobrenome).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Fetches the current character's data. The path id comes from
        /// usuario.personagem.id_personagem, so a user without a loaded personagem fails with a
        /// null reference, which the catch returns as "error". The body also holds a fixed
        /// nivelDados of 1.
        /// </summary>
        public async Task<string> GetDadosPersonagem(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email, nivelDados = 1 });
                    var _Uri = ApiHelper.apiHost + "/game/getDadosPersonagem/" + usuario.personagem.id_personagem;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetDadosPersonagem(usuario, loginHelper).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Lists the user's networks and companies. empresas_sem_rede goes in the path and defaults
        /// to 1, so a call without it requests ".../game/getPersonagemRedesEmpresas/1".
        /// </summary>
        public async Task<string> GetPersonagemRedesEmpresas(Usuario usuario, LoginHelper loginHelper, int empresas_sem_rede = 1)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/getPersonagemRedesEmpresas/" + empresas_sem_rede;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetPersonagemRedesEmpresas(usuario, loginHelper, empresas_sem_rede).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Searches company offers for segment id_segmento, which is sent in the body to a fixed
        /// route.
        /// </summary>
        public async Task<string> SearchOfertasEmpresa(Usuario usuario, LoginHelper loginHelper, int id_segmento)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email, id_segmento = id_segmento });
                    var _Uri = ApiHelper.apiHost + "/game/searchOfertasEmpresa";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return SearchOfertasEmpresa(usuario, loginHelper, id_segmento).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Searches property offers. loginHelper is the fourth parameter here rather than the
        /// second, and the retry keeps that order. area_util_atual defaults to 0 and is always
        /// written into the body, so the server receives 0 when the caller omits it.
        /// </summary>
        public async Task<string> SearchOfertasImoveis(Usuario usuario, int id_ramo_atividade, int propriedades_personagem, LoginHelper loginHelper, int area_util_atual = 0)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email, id_ramo_atividade = id_ramo_atividade, propriedades_personagem = propriedades_personagem, area_util_atual = area_util_atual });
                    var _Uri = ApiHelper.apiHost + "/game/searchOfertasImoveis";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return SearchOfertasImoveis(usuario,id_ramo_atividade, propriedades_personagem, loginHelper, area_util_atual).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Founds a company from the chosen offer and property, with its name and region. All five
        /// values go in the body and none in the path, so the URL is fixed.
        /// </summary>
        public async Task<string> FundarEmpresa(Usuario usuario, LoginHelper loginHelper, int id_oferta, int id_imovel, String nome_fantasia, int id_regiao_padrao)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email, id_oferta = id_oferta, id_imovel = id_imovel, nome_fantasia = nome_fantasia, id_regiao_padrao = id_regiao_padrao });
                    var _Uri = ApiHelper.apiHost + "/game/fundarEmpresa";
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request); 
                         if (((int)response.StatusCode) == 401)
                         {
                             if (TryRefreshToken(usuario, loginHelper))
                             {
                                 return FundarEmpresa(usuario, loginHelper, id_oferta, id_imovel, nome_fantasia, id_regiao_padrao).Result;
                             }
                             else
                             { 
                                return "{retorno: \"unauthorized\"}"; 
                             } 
                         } 
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            { 
                return "{retorno:\"error\"}"; 
            }
        }
        /// <summary>
        /// Reads a company's modules, with the company id in the path and an email-only body, like
        /// the other single-company lookups below.
        /// </summary>
        public async Task<string> GetEmpresaModulos(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/getEmpresaModulos/" + id_empresa;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaModulos(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Same request shape as GetEmpresaModulos, aimed at the sales-area route for company
        /// id_empresa.
        /// </summary>
        public async Task<string> GetEmpresaAreasVenda(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/getEmpresaAreasVenda/" + id_empresa;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaAreasVenda(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Uses two path segments, company first and then sale-area type. Example: (…, 3, 2) posts
        /// to ".../game/getEmpresaAreaVendaProdutos/3/2".
        /// </summary>
        public async Task<string> GetEmpresaAreaVendaProdutos(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_tipo_area_venda)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/getEmpresaAreaVendaProdutos/" + id_empresa + "/" + id_tipo_area_venda;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaAreaVendaProdutos(usuario, loginHelper, id_empresa, id_tipo_area_venda).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Single-company lookup of stock categories, with the company id in the path and only the
        /// email in the body.
        /// </summary>
        public async Task<string> GetEmpresaCategoriasEstoque(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/getEmpresaCategoriasEstoque/" + id_empresa;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaCategoriasEstoque(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// The optional id_tipo_area_venda is appended even when null, and C# concatenation turns
        /// null into an empty string. Example: (…, 3, 5) builds ".../3/5/" with a trailing slash,
        /// while (…, 3, 5, 2) builds ".../3/5/2".
        /// </summary>
        public async Task<string> GetEmpresaCategoriaEstoqueProdutos(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_tipo_produto, int? id_tipo_area_venda = null)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/getEmpresaCategoriaEstoqueProdutos/" + id_empresa + "/" + id_tipo_produto+"/"+ id_tipo_area_venda;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The nullable id is forwarded unchanged, so the retried URL has
                                // the same shape as the first one.
                                return GetEmpresaCategoriaEstoqueProdutos(usuario, loginHelper, id_empresa, id_tipo_produto, id_tipo_area_venda).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Single-company lookup of product types; same shape as GetEmpresaModulos.
        /// </summary>
        public async Task<string> GetEmpresaTiposProduto(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/getEmpresaTiposProduto/" + id_empresa;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaTiposProduto(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Searches product offers for company id_empresa, which is placed in the path with an
        /// email-only body.
        /// </summary>
        public async Task<string> SearchOfertasProduto(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var _WClient = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    _WClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { email = usuario.email });
                    var _Uri = ApiHelper.apiHost + "/game/searchOfertasProduto/" + id_empresa;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _Uri) { Content = new StringContent(json) })
                    {
                        var response = await _WClient.SendAsync(request);
                        if (((int)response.StatusCode) == 401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return SearchOfertasProduto(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one inside the retried call, ends as the "error" string,
                // so callers never receive the exception itself.
                return "{retorno:\"error\"}";
            }
        }
    }
}
