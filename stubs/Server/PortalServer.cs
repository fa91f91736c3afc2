// Stand-in for the learning portal's server, which cannot be had here: an ASP.NET Core minimal API on a loopback
// address, with its state in memory, seeded from seed.json. It answers the paths that the app's AppConstants names,
// each from that state. What a real server would send elsewhere (the SMS with the OTP) it writes to its output.
// The payment gateway is billing: its pay step always answers unpaid, and an order is made only by the gateway's
// callback (api/Video/AddVideoOrder), which nothing here calls.
using System.ComponentModel.DataAnnotations;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using NormeDex;
using NormeDex.DTO;

namespace GalmeVo.Stubs.Server;

public class Member
{
    public int UserNameId { get; set; }
    public string UserName { get; set; } = "";
    public string MobileNo { get; set; } = "";
    public string Password { get; set; } = "";
    public string FistName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Status { get; set; } = "A";
    public string ProfileImg { get; set; } = "";
    public string DeviceToken { get; set; } = "";
    public byte[] Photo { get; set; } = Array.Empty<byte>();
    public List<string> RefreshTokens { get; } = new();
}

public class Seed
{
    public List<VideoCatDTO> Categories { get; set; } = new();
    public List<VideoDTO> Videos { get; set; } = new();
    public List<Member> Members { get; set; } = new();
    public Dictionary<string, string> Pages { get; set; } = new();
}

public record ChangePasswordBody(string? UserName, string? OldPassword, string? NewPassword);

public sealed class PortalServer : IAsyncDisposable
{
    const string RoleClaim = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role";

    readonly object gate = new();
    readonly SymmetricSecurityKey key = new(RandomNumberGenerator.GetBytes(32));
    readonly Dictionary<string, string> otps = new();
    readonly List<(int UserNameId, VideoOrderDTO Order)> orders = new();
    readonly Seed state;
    readonly WebApplication app;

    public string BaseUrl { get; private set; } = "";

    PortalServer(string url)
    {
        using (var seed = typeof(PortalServer).Assembly.GetManifestResourceStream("seed.json")!)
            state = JsonSerializer.Deserialize<Seed>(seed)!;
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        app = builder.Build();
        MapAuth();
        MapVideo();
        MapPages();
    }

    // Starts on the loopback address given (port 0: a free one); BaseUrl is where it answers.
    public static async Task<PortalServer> StartAsync(string url = "http://127.0.0.1:0")
    {
        var server = new PortalServer(url);
        await server.app.StartAsync();
        server.BaseUrl = server.app.Urls.First() + "/";
        return server;
    }

    public ValueTask DisposeAsync() => app.DisposeAsync();

    void MapAuth()
    {
        // The server makes the OTP itself: the code goes only to the number, never from or to the app.
        app.MapPost("api/Auth/SendOTP", (string cCode, string mobileno) =>
        {
            var otp = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            lock (gate) otps[cCode + mobileno] = otp;
            Console.WriteLine($"SMS to +{cCode}{mobileno}: {otp} is your OTP for the learning portal");
            return Results.Text("OK");
        });

        app.MapPost("api/Auth/VerifyOTP", (string cCode, string mobileno, string otp, string? DeviceToken) =>
        {
            lock (gate)
            {
                if (!otps.TryGetValue(cCode + mobileno, out var sent) || sent != otp)
                    return new VerifyOTP_DTO { Message = "Wrong OTP" };
                otps.Remove(cCode + mobileno);
                var member = state.Members.FirstOrDefault(m => m.MobileNo == cCode + mobileno);
                if (member is null) return new VerifyOTP_DTO { Message = "OK", IsNewUser = true };
                if (!string.IsNullOrWhiteSpace(DeviceToken)) member.DeviceToken = DeviceToken;
                return new VerifyOTP_DTO { Message = "OK", Username = member.UserName, Password = member.Password };
            }
        });

        app.MapPost("api/Auth/Login", (LoginReqDTO login) =>
        {
            var errors = new List<ValidationResult>();
            if (!Validator.TryValidateObject(login, new ValidationContext(login), errors))
                return new RegisterResponse { Message = string.Join(", ", errors.Select(e => e.ErrorMessage)) };
            lock (gate)
            {
                var member = state.Members.FirstOrDefault(m => m.UserName == login.UserName);
                if (member is null || member.Password != login.Password)
                    return new RegisterResponse { Message = "Wrong User Name or Password" };
                member.DeviceToken = login.DeviceToken;
                return SignIn(member);
            }
        });

        app.MapPost("api/Auth/RefreshToken", (HttpRequest request, string RefreshToken) =>
        {
            lock (gate)
            {
                var member = Caller(request, validateLifetime: false);
                if (member is null) return Results.Unauthorized();
                if (!member.RefreshTokens.Contains(RefreshToken))
                    return Results.Ok(new RegisterResponse { Message = "Refresh token not valid" });
                return Results.Ok(new RegisterResponse { Message = "OK", Token = Token(member), RefreshToken = RefreshToken, Username = member.UserName });
            }
        });

        app.MapPost("api/Auth/Register", (RegisterReq register) =>
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(register.MobileNo) || string.IsNullOrWhiteSpace(register.FistName) || string.IsNullOrWhiteSpace(register.LastName))
                    return new RegisterResponse { Message = "Mobile No, First Name and Last Name are required" };
                if (state.Members.Any(m => m.MobileNo == register.MobileNo || m.UserName == register.MobileNo))
                    return new RegisterResponse { Message = "Mobile No already registered" };
                var member = new Member
                {
                    UserNameId = state.Members.Max(m => m.UserNameId) + 1,
                    UserName = register.MobileNo,
                    MobileNo = register.MobileNo,
                    Password = register.Password,
                    FistName = register.FistName,
                    LastName = register.LastName,
                    DeviceToken = register.DeviceId?.Trim() ?? "",
                    Photo = Convert.FromBase64String(register.ImageBase64String ?? ""),
                };
                if (member.Photo.Length > 0) member.ProfileImg = $"{BaseUrl}Profile/{member.UserNameId}";
                state.Members.Add(member);
                return SignIn(member);
            }
        });

        app.MapGet("Profile/{id:int}", (int id) =>
        {
            lock (gate)
            {
                var member = state.Members.FirstOrDefault(m => m.UserNameId == id && m.Photo.Length > 0);
                return member is null ? Results.NotFound() : Results.File(member.Photo, "image/jpeg");
            }
        });

        app.MapPost("api/Auth/ChangePassword", (ChangePasswordBody body) =>
        {
            lock (gate)
            {
                var member = state.Members.FirstOrDefault(m => m.UserName == body.UserName);
                if (member is null || member.Password != body.OldPassword)
                    return new { Message = "Wrong User Name or Old Password" };
                if (string.IsNullOrWhiteSpace(body.NewPassword))
                    return new { Message = "Please Enter New Password" };
                member.Password = body.NewPassword;
                return new { Message = "OK" };
            }
        });
    }

    void MapVideo()
    {
        app.MapGet("api/Video/GetVideoCatList", (HttpRequest request) =>
        {
            lock (gate)
                return Caller(request) is null ? Results.Unauthorized() : Results.Ok(state.Categories.Where(c => !c.IsHide));
        });

        app.MapGet("api/Video/GetLatestVideoOrder", (HttpRequest request, int VideoCatId) =>
        {
            lock (gate)
            {
                var member = Caller(request);
                return member is null ? Results.Unauthorized() : Results.Ok(LatestOrder(member, VideoCatId));
            }
        });

        app.MapPost("api/Video/GetVideoList", (HttpRequest request, VideoListReq list) =>
        {
            lock (gate)
            {
                var member = Caller(request);
                if (member is null) return Results.Unauthorized();
                var videos = state.Videos.Where(v => v.VideoCatId == list.VideoCatId && !v.IsHide).OrderBy(v => v.PublishingDate)
                    .Skip((list.PageNo - 1) * list.PageSize).Take(list.PageSize);
                return Results.Ok(videos.Select(v => Shown(member, v)).ToList());
            }
        });

        app.MapGet("api/Video/GetDetailsOfVideo", (HttpRequest request, int VideoId) =>
        {
            lock (gate)
            {
                var member = Caller(request);
                if (member is null) return Results.Unauthorized();
                var video = state.Videos.FirstOrDefault(v => v.VideoId == VideoId && !v.IsHide);
                return video is null ? Results.NotFound() : Results.Ok(Shown(member, video));
            }
        });

        // The payment gateway's callback: the only way an order is made.
        app.MapPost("api/Video/AddVideoOrder", (VideoOrderAddReqDTO paid) =>
        {
            lock (gate)
            {
                var category = state.Categories.FirstOrDefault(c => c.VideoCatId == paid.VideoCatId);
                if (category is null || state.Members.All(m => m.UserNameId != paid.UserNameId)) return Results.NotFound();
                orders.Add((paid.UserNameId, new VideoOrderDTO
                {
                    VideoCatId = paid.VideoCatId,
                    VideoOrderDate = paid.VideoOrderDate,
                    OrderDuration = paid.OrderDuration,
                    EndDate = paid.VideoOrderDate.AddDays(paid.OrderDuration),
                    VideoCatPrice = category.Price,
                    TransactionID = paid.TransactionID,
                }));
                return Results.Text("OK");
            }
        });
    }

    void MapPages()
    {
        app.MapGet("MobApp/{name}.html", (string name) =>
            state.Pages.TryGetValue(name, out var text) ? Html(name, text) : Results.NotFound());

        app.MapGet("Video/Play/{id:int}", (int id) =>
        {
            lock (gate)
            {
                var video = state.Videos.FirstOrDefault(v => v.VideoId == id);
                return video is null ? Results.NotFound() : Html(video.VideoTitle, $"Now playing: {video.VideoTitle}");
            }
        });

        app.MapGet("home/PaymentCheckout", (int vcat, string mytoken) =>
        {
            lock (gate)
            {
                var member = Member(mytoken, validateLifetime: true);
                var category = state.Categories.FirstOrDefault(c => c.VideoCatId == vcat);
                if (member is null || category is null) return Results.Unauthorized();
                return Html("Payment", $"Pay for {category.CatTitle}: Rs. {category.Price} for {category.Duration} days. " +
                    $"Member: {member.FistName} {member.LastName} ({member.UserName}). " +
                    $"<form method=\"post\" action=\"PaymentCheckout/Pay?vcat={vcat}\"><button>Pay</button></form>");
            }
        });

        // The gateway's pay step: billing cannot be had here, so the payment is never completed.
        app.MapPost("home/PaymentCheckout/Pay", () => Html("Payment", "The payment was not completed."));
    }

    static IResult Html(string title, string body) =>
        Results.Content($"<html><head><title>{title}</title></head><body>{body}</body></html>", "text/html");

    RegisterResponse SignIn(Member member)
    {
        var refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        member.RefreshTokens.Add(refreshToken);
        return new RegisterResponse { Message = "OK", Token = Token(member), RefreshToken = refreshToken, Username = member.UserName, Name = $"{member.FistName} {member.LastName}" };
    }

    string Token(Member member)
    {
        var claims = new[]
        {
            new Claim("UserName", member.UserName),
            new Claim(RoleClaim, UserRolesString.Users),
            new Claim("FistName", member.FistName),
            new Claim("LastName", member.LastName),
            new Claim("UserNameId", member.UserNameId.ToString()),
            new Claim("Status", member.Status),
            new Claim("ProfileImg", member.ProfileImg),
        };
        var token = new JwtSecurityToken(claims: claims, expires: DateTime.UtcNow.AddHours(1),
            signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
        return new JwtSecurityTokenHandler().WriteToken(token);
    }

    // The member of a request that carries exactly one "Authorization: Bearer <token>".
    Member? Caller(HttpRequest request, bool validateLifetime = true)
    {
        var values = request.Headers.Authorization;
        if (values.Count != 1 || values[0]!.Contains(',') || !values[0]!.StartsWith("Bearer ")) return null;
        return Member(values[0]!.Substring(7), validateLifetime);
    }

    Member? Member(string token, bool validateLifetime)
    {
        try
        {
            var parameters = new TokenValidationParameters { IssuerSigningKey = key, ValidateIssuer = false, ValidateAudience = false, ValidateLifetime = validateLifetime };
            var principal = new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(token, parameters, out _);
            return state.Members.FirstOrDefault(m => m.UserNameId.ToString() == principal.FindFirst("UserNameId")?.Value);
        }
        catch (Exception)
        {
            return null;
        }
    }

    VideoOrderDTO LatestOrder(Member member, int videoCatId)
    {
        var order = orders.Where(o => o.UserNameId == member.UserNameId && o.Order.VideoCatId == videoCatId)
            .Select(o => o.Order).OrderBy(o => o.VideoOrderDate).LastOrDefault();
        if (order is null) return new VideoOrderDTO { VideoCatId = videoCatId, IsHasOrder = false, ReDays = 0 };
        order.ReDays = Math.Max(0, (order.EndDate.Date - DateTime.Today).Days);
        order.IsHasOrder = true;
        return order;
    }

    VideoDTO Shown(Member member, VideoDTO video)
    {
        var category = state.Categories.First(c => c.VideoCatId == video.VideoCatId);
        var allowed = category.Price == 0 || LatestOrder(member, category.VideoCatId).ReDays > 0;
        return new VideoDTO
        {
            VideoId = video.VideoId,
            VideoCatId = video.VideoCatId,
            VideoTitle = video.VideoTitle,
            VideoPageText = video.VideoPageText,
            VideoThumImage = video.VideoThumImage,
            PublishingDate = video.PublishingDate,
            VideoUrl = allowed ? $"{BaseUrl}Video/Play/{video.VideoId}" : "",
            IsAllowtoView = allowed,
        };
    }
}
