/*
 * Sends authenticated POST requests to the game endpoints under ApiHelper.apiHost and returns each
 * response body as raw text. Every method builds its own HttpClient with a native handler, sets a
 * Bearer header from usuario.accessToken, and serializes an anonymous object that includes
 * usuario.email plus that method's own fields. Some ids travel in the URL path instead of the
 * body. A 401 reply calls TryRefreshToken, defined elsewhere in this partial class; on success the
 * method calls itself again with the same arguments, and otherwise it returns a fixed unauthorized
 * string. Any exception becomes a fixed error string, so none of these methods throws to its
 * caller.
 */
using Android.Content;
using PriteMex.Helpers;
using PriteMex.Models;
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PriteMex.Api
{
    partial class GameApi
    {
        /// <summary>
        /// Requests the in-app product named by sku and returns the server's reply unchanged. The
        /// caller always gets a string: the server body, the unauthorized fallback, or the error
        /// fallback.
        /// </summary>
        public async Task<String> GetPixInAppProduct(Usuario usuario, LoginHelper loginHelper, String sku)
        {
            try
            {
                // A new client and handler are created for this one call and disposed when the
                // block ends, so headers set here never carry over to another request. Every
                // method below repeats this pattern.
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    // The token is read from usuario at this point. If usuario is null, the
                    // NullReferenceException is caught below and the method returns the error
                    // string.
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Json.NET writes the properties under exactly the names used here, giving
                    // {"email":...,"sku":...}. Renaming a property therefore renames the field the
                    // server receives. A null sku is written as JSON null, because Json.NET
                    // includes null values by default.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        sku = sku
                    });

                    // Plain concatenation adds no separator. The path already starts with a slash,
                    // so an apiHost that ends in a slash would produce a double slash.
                    String data = ApiHelper.apiHost + "/game/getPixInAppProduct";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    // StringContent built from a string alone is labelled text/plain with UTF-8
                    // encoding, so the JSON goes out under that content type.
                    req.Content = new StringContent(json);
                    // With its default completion option, SendAsync completes only after the whole
                    // response body is buffered. That is why reading the body later with .Result
                    // does not wait on the network again.
                    var res = await WC.SendAsync(req);

                    // Only 401 gets special handling. Any other status, such as 404 or 500, goes
                    // to the else branch, and its body is returned as if it were a normal reply.
                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The boolean from TryRefreshToken decides between making the request
                        // again and giving up with the unauthorized string.
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The retry is a full new call that builds a new client and reads
                            // usuario.accessToken again. It sends a different token only if the
                            // refresh changed that field on this same object. The nested call
                            // catches its own exceptions, so .Result yields a string rather than
                            // throwing. A second 401 goes through the same refresh check again.
                            return GetPixInAppProduct(usuario, loginHelper, sku).Result;
                        }
                        else
                        {
                            // Fixed reply when the refresh fails. It uses the same retorno key as
                            // the error fallback, with the value unauthorized, so callers can test
                            // one field for both cases.
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        // The text is not parsed or checked here. An empty body comes back as an
                        // empty string, and a non-JSON body is passed on as it is.
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, from the network, the TLS setup, serialization or
                // TryRefreshToken, ends up here. The method reports only retorno error, and the
                // exception details are discarded.
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sends a purchase token and sku so the server can check a character's in-app purchase,
        /// and returns the raw reply. It follows the same request, 401 refresh and fallback flow as
        /// GetPixInAppProduct.
        /// </summary>
        public async Task<String> VerificaPersonagemInAppPurchase(Usuario usuario, LoginHelper loginHelper, String purchase_token, String sku)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The body has three fields. purchase_token and sku are passed through
                    // untouched, and either one becomes JSON null if it is null.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        purchase_token = purchase_token,
                        sku = sku
                    });

                    String data = ApiHelper.apiHost + "/game/verificaPersonagemInAppPurchase";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // All four arguments are forwarded, so the repeated request carries
                            // the same purchase token and sku as the first one.
                            return VerificaPersonagemInAppPurchase(usuario, loginHelper, purchase_token, sku).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while checking the purchase gives the same error string as every other
                // method, so the caller cannot tell the cause from the return value.
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Asks the server to check a consumable purchase for the user's character. The consumable
        /// id travels in the JSON body rather than in the URL.
        /// </summary>
        public async Task<String> VerificaPersonagemCompraConsumivel(Usuario usuario, LoginHelper loginHelper, int id_consumivel)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // id_consumivel is written as a JSON number with no range check here. For
                    // example, 0 or -1 is sent exactly as given.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        id_consumivel = id_consumivel
                    });

                    String data = ApiHelper.apiHost + "/game/verificaPersonagemCompraConsumivel";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The retry forwards the same id_consumivel, so the server sees the
                            // same consumable on both attempts.
                            return VerificaPersonagemCompraConsumivel(usuario, loginHelper, id_consumivel).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Same flow as the consumable check, but for a cosmetic item. The id goes in the body
        /// under the name id_cosmetico.
        /// </summary>
        public async Task<String> VerificaPersonagemCompraCosmetico(Usuario usuario, LoginHelper loginHelper, int id_cosmetico)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Only the field name differs from the consumable request. For example,
                    // id_cosmetico 5 gives {"email":...,"id_cosmetico":5}.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        id_cosmetico = id_cosmetico
                    });

                    String data = ApiHelper.apiHost + "/game/verificaPersonagemCompraCosmetico";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The refresh-and-retry path forwards id_cosmetico unchanged.
                            return VerificaPersonagemCompraCosmetico(usuario, loginHelper, id_cosmetico).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the regions. The request carries nothing but the user's email, so the reply
        /// depends only on the token and that address.
        /// </summary>
        public async Task<String> GetRegioes(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The trailing comma in the initializer is allowed by C# and adds no field, so
                    // the body is just {"email":...}.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                    });

                    String data = ApiHelper.apiHost + "/game/getRegioes";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // Takes no id, so the retry is the same request sent again with
                            // whatever token usuario now holds.
                            return GetRegioes(usuario, loginHelper).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches a single region. Its id is put in the URL path, while the body still holds only
        /// the email.
        /// </summary>
        public async Task<String> GetRegiao(Usuario usuario, LoginHelper loginHelper, int id_regiao)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                    });

                    // id_regiao is appended as decimal text. For example, 12 gives host +
                    // /game/getRegiao/12, and a negative id gives a path segment with a minus
                    // sign.
                    String data = ApiHelper.apiHost + "/game/getRegiao/" + id_regiao.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // id_regiao is passed again, so the retry builds the same URL.
                            return GetRegiao(usuario, loginHelper, id_regiao).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the character's properties. No character id is sent, so the server has only the
        /// token and email to identify the character.
        /// </summary>
        public async Task<String> GetPersonagemPropriedades(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                    });

                    String data = ApiHelper.apiHost + "/game/getPersonagemPropriedades";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // Retries with the same two arguments after a successful refresh.
                            return GetPersonagemPropriedades(usuario, loginHelper).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Asks the server to buy a property for the character. The asset is named by id_ativo in
        /// the body.
        /// </summary>
        public async Task<String> ComprarPropriedadePersonagem(Usuario usuario, LoginHelper loginHelper, int id_ativo)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The body is {"email":...,"id_ativo":n}. The trailing comma adds no field.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        id_ativo = id_ativo,
                    });

                    String data = ApiHelper.apiHost + "/game/comprarPropriedadePersonagem";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // Whether the first attempt already changed anything on the server
                            // cannot be seen from here. The retry simply sends the same id_ativo
                            // again.
                            return ComprarPropriedadePersonagem(usuario, loginHelper, id_ativo).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Puts a character's property up for sale by id_ativo and returns the server's reply.
        /// </summary>
        public async Task<String> SetOfertaVendaPropriedadePersonagem(Usuario usuario, LoginHelper loginHelper, int id_ativo)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        id_ativo = id_ativo,
                    });

                    // The path keeps a trailing slash and carries no id. The asset id travels only
                    // in the body.
                    String data = ApiHelper.apiHost + "/game/setOfertaVendaPropriedadePersonagem/";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The retry repeats the same offer request with the same id_ativo.
                            return SetOfertaVendaPropriedadePersonagem(usuario, loginHelper, id_ativo).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Withdraws a sale offer for the asset named by id_ativo. Its body has the same shape as
        /// the request that creates the offer.
        /// </summary>
        public async Task<String> RemoverOfertaVendaPropriedadePersonagem(Usuario usuario, LoginHelper loginHelper, int id_ativo)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        id_ativo = id_ativo,
                    });

                    // Same trailing-slash path style as the offer endpoint, with the id in the
                    // body only.
                    String data = ApiHelper.apiHost + "/game/removerOfertaVendaPropriedadePersonagem/";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The retry forwards id_ativo, so the same offer is targeted again.
                            return RemoverOfertaVendaPropriedadePersonagem(usuario, loginHelper, id_ativo).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the restructuring data for a property. It can optionally be scoped to a company
        /// through id_empresa.
        /// </summary>
        public async Task<String> GetReestruturacaoImovel(Usuario usuario, LoginHelper loginHelper, int id_imovel, int? id_empresa = null)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                    });

                    // Calling ToString on a null int? returns an empty string, so the last segment
                    // may be empty. For example, id_imovel 7 with id_empresa null gives
                    // .../getReestruturacaoImovel/7/, and with id_empresa 3 it gives .../7/3.
                    String data = ApiHelper.apiHost + "/game/getReestruturacaoImovel/" + id_imovel.ToString() + "/" + id_empresa.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // id_empresa is forwarded as it is, including null, so the retry
                            // builds the same URL as the first attempt.
                            return GetReestruturacaoImovel(usuario, loginHelper, id_imovel, id_empresa).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sends a list of Estrutura objects that restructure a company's property. The company id
        /// goes in the path and the list goes in the body.
        /// </summary>
        public async Task<String> ReestruturarImovelEmpresa(Usuario usuario, LoginHelper loginHelper, int id_empresa, List<Estrutura> reestruturacao)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Json.NET writes the list as a JSON array of Estrutura objects using its
                    // default member rules. A null list becomes "reestruturacao":null, and an
                    // empty one becomes [].
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        reestruturacao = reestruturacao,
                    });

                    // For example, id_empresa 4 gives host + /game/reestruturarImovelEmpresa/4.
                    String data = ApiHelper.apiHost + "/game/reestruturarImovelEmpresa/" + id_empresa.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The same list instance is passed to the retry and serialized again,
                            // so it is sent in whatever state it has at that moment.
                            return ReestruturarImovelEmpresa(usuario, loginHelper, id_empresa, reestruturacao).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the user's inventory. No ids are sent, only the email.
        /// </summary>
        public async Task<String> GetUsuarioInventario(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email
                    });

                    // The path ends in a slash with nothing after it, and the user is identified
                    // by the token and email in the body.
                    String data = ApiHelper.apiHost + "/game/getUsuarioInventario/";

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // Retries with the same arguments after a successful refresh.
                            return GetUsuarioInventario(usuario, loginHelper).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the inventory of the user's character. The character id comes from
        /// usuario.personagem rather than from a parameter.
        /// </summary>
        public async Task<String> GetPersonagemInventario(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email
                    });

                    // usuario.personagem must be set. If it is null, the NullReferenceException is
                    // caught and the error string is returned. On a retry the id is read again
                    // from the same object.
                    String data = ApiHelper.apiHost + "/game/getPersonagemInventario/" + usuario.personagem.id_personagem.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The retry reads usuario.personagem again, so it uses whatever
                            // character id the object holds at that moment.
                            return GetPersonagemInventario(usuario, loginHelper).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches a company's inventory. The company is chosen by id_empresa in the path.
        /// </summary>
        public async Task<String> GetEmpresaInventario(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email
                    });

                    // For example, id_empresa 9 gives host + /game/getEmpresaInventario/9. No
                    // range check is made, so 0 is sent as /0.
                    String data = ApiHelper.apiHost + "/game/getEmpresaInventario/" + id_empresa.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // id_empresa is forwarded unchanged on the retry.
                            return GetEmpresaInventario(usuario, loginHelper, id_empresa).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sets an inventory item named by id_item in the path. quantity and expiration_date are
        /// sent in the body.
        /// </summary>
        public async Task<String> SetInventarioItem(Usuario usuario, LoginHelper loginHelper, int id_item, float? quantity, DateTime? expiration_date)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // A null quantity or expiration_date is still written, as JSON null, rather
                    // than left out. A date value is written as ISO 8601 text by Json.NET's
                    // default settings.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        quantity = quantity,
                        expiration_date = expiration_date
                    });

                    String data = ApiHelper.apiHost + "/game/setInventarioItem/" + id_item.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // All five arguments are forwarded, so the retry sends the same
                            // quantity and date.
                            return SetInventarioItem(usuario, loginHelper, id_item, quantity, expiration_date).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Changes an existing inventory entry, named by id_inventario_item in the path. It can
        /// alter the quantity, the expiry, the equipped flag and the owning character or company in
        /// one request.
        /// </summary>
        public async Task<String> AlterInventarioItem(Usuario usuario, LoginHelper loginHelper, int id_inventario_item, float? quantity, DateTime? expiration_date, int equipped = 0, int? id_personagem = null, int? id_empresa = null)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Every field is always sent. Null ids and values appear as explicit JSON
                    // nulls, and equipped defaults to 0 when the caller omits it. The server
                    // receives the full set of fields on every call, not just the ones being
                    // changed.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        quantity = quantity,
                        expiration_date = expiration_date,
                        equipped = equipped,
                        id_personagem = id_personagem,
                        id_empresa = id_empresa
                    });

                    // For example, id_inventario_item 21 gives host +
                    // /game/alterInventarioItem/21.
                    String data = ApiHelper.apiHost + "/game/alterInventarioItem/" + id_inventario_item.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // All eight arguments are forwarded, including the defaults the first
                            // call used, so the retry matches the original request field for
                            // field.
                            return AlterInventarioItem(usuario, loginHelper, id_inventario_item, quantity, expiration_date, equipped, id_personagem, id_empresa).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Does the same kind of update as AlterInventarioItem, on a different endpoint, and sends
        /// only the equipped flag and the owner ids. Quantity and expiry are not part of this
        /// request.
        /// </summary>
        public async Task<String> UpdateInventarioItem(Usuario usuario, LoginHelper loginHelper, int id_inventario_item, int equipped = 0, int? id_personagem = null, int? id_empresa = null)
        {
            try
            {
                using (var WC = new HttpClient(new NativeMessageHandler(false, new TLSConfig())))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The body has four fields. For example, equipped 1 with id_personagem 3 and
                    // no company gives
                    // {"email":...,"equipped":1,"id_personagem":3,"id_empresa":null}.
                    var json = JsonConvert.SerializeObject(new
                    {
                        email = usuario.email,
                        equipped = equipped,
                        id_personagem = id_personagem,
                        id_empresa = id_empresa
                    });

                    String data = ApiHelper.apiHost + "/game/updateInventarioItem/" + id_inventario_item.ToString();

                    using var req = new HttpRequestMessage(HttpMethod.Post, data);
                    req.Content = new StringContent(json);
                    var res = await WC.SendAsync(req);

                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (TryRefreshToken(usuario, loginHelper))
                        {
                            // The same equipped value and owner ids are forwarded on the retry.
                            return UpdateInventarioItem(usuario, loginHelper, id_inventario_item, equipped, id_personagem, id_empresa).Result;
                        }
                        else
                        {
                            return "{retorno: \"unauthorized\"}";
                        }
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in every method here, the exception is discarded and only retorno error
                // reaches the caller.
                return "{retorno:\"error\"}";
            }
        }
    }
}
