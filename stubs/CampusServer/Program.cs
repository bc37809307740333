// Stand-in for the campus REST server that SmartCampus talks to (the real one cannot be had here).
// A small working replacement: its state lives in memory, seeded from data.json beside it; it checks
// passwords, captchas and tokens, and what one call changes the next call sees. Every reply is
// HTTP 200 with a JSON object whose status is 1 on success.
// Run: dotnet run --project stubs/CampusServer   (http://127.0.0.1:5080; --urls changes it)
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public partial class Program
{
    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    /// <summary>Builds the server; the tests start it in-process on a free loopback port.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        var app = builder.Build();
        var store = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"));
        app.Run(ctx => store.Handle(ctx));
        return app;
    }
}

/// <summary>The server's state and its endpoints.</summary>
public class Store
{
    readonly JsonObject data;
    readonly object gate = new object();
    readonly Dictionary<string, JsonObject> tokens = new Dictionary<string, JsonObject>();
    readonly Dictionary<string, string> captchas = new Dictionary<string, string>();
    /// <summary>Uploaded bytes by guid (avatars, disk files, pending uploads).</summary>
    readonly ConcurrentDictionary<string, (string name, byte[] bytes)> blobs = new ConcurrentDictionary<string, (string, byte[])>();
    /// <summary>The last captcha issued to each phone number; the text message itself is written to the console.</summary>
    public static ConcurrentDictionary<string, string> SentCaptchas = new ConcurrentDictionary<string, string>();
    /// <summary>Uploaded guids not yet put into a folder by a confirm call.</summary>
    readonly HashSet<string> pending = new HashSet<string>();
    int nextId = 1000;

    public Store(string path)
    {
        data = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        foreach (var f in Arr("folders"))
            f["createTime"] = "2026-01-01T08:00:00";
        foreach (var f in Arr("files"))
        {
            var bytes = Encoding.UTF8.GetBytes((string)f["text"] ?? "");
            f.AsObject().Remove("text");
            blobs[(string)f["guid"]] = ((string)f["fileName"], bytes);
            f["fileSize"] = bytes.Length / 1024.0;
            f["createTime"] = "2026-01-01T08:00:00";
            f["fileType"] = 0;
            f["state"] = 0;
            f["ownnerName"] = NameOf((string)f["ownnerId"]);
            f["ossUrl"] = "/Filedown/YunFileDown?guid=" + (string)f["guid"];
        }
    }

    JsonArray Arr(string name) => data[name].AsArray();
    static string S(JsonNode n) => n == null ? "" : n.GetValueKind() == JsonValueKind.String ? (string)n : n.ToJsonString();
    static JsonObject Find(JsonArray a, string key, string value) => a.FirstOrDefault(x => S(x[key]) == value)?.AsObject();

    static JsonObject Ok(JsonNode d) => new JsonObject { ["status"] = 1, ["message"] = "", ["data"] = d };
    static JsonObject Fail(string message) => new JsonObject { ["status"] = 0, ["message"] = message, ["data"] = null };
    static JsonArray List(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());

    public async Task Handle(HttpContext ctx)
    {
        var req = ctx.Request;
        var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var q in req.Query) args[q.Key] = q.Value.ToString();
        (string name, byte[] bytes) upload = (null, null);
        if (req.HasFormContentType && req.ContentType.StartsWith("multipart/"))
        {
            var form = await req.ReadFormAsync();
            var file = form.Files.FirstOrDefault();
            if (file != null)
            {
                using var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                upload = (Path.GetFileName(file.FileName), ms.ToArray());
            }
        }
        else
        {
            string body = await new StreamReader(req.Body, Encoding.UTF8).ReadToEndAsync();
            if (body.TrimStart().StartsWith("{"))
            {
                try { foreach (var p in JsonNode.Parse(body).AsObject()) args[p.Key] = S(p.Value); } catch (JsonException) { }
            }
            else
            {
                // form bodies are URL-encoded
                foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int i = pair.IndexOf('=');
                    string v = i < 0 ? "" : pair.Substring(i + 1);
                    try { v = Uri.UnescapeDataString(v); } catch (UriFormatException) { }
                    args[i < 0 ? pair : pair.Substring(0, i)] = v;
                }
            }
        }
        string path = req.Path.Value;
        string origin = req.Scheme + "://" + req.Host;

        if (path.StartsWith("/upload/") || path == "/Filedown/YunFileDown" || path == "/OfficDown/GetFile")
        {
            string guid = path.StartsWith("/upload/") ? Path.GetFileNameWithoutExtension(path) : args.GetValueOrDefault("guid", "");
            if (!blobs.TryGetValue(guid, out var blob)) { ctx.Response.StatusCode = 404; return; }
            ctx.Response.ContentType = "application/octet-stream";
            await ctx.Response.Body.WriteAsync(blob.bytes);
            return;
        }

        JsonNode reply;
        lock (gate)
        {
            reply = Route(path, args, req, origin, upload);
        }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(reply.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
    }

    JsonNode Route(string path, Dictionary<string, string> a, HttpRequest req, string origin, (string name, byte[] bytes) upload)
    {
        string Arg(string k) => a.GetValueOrDefault(k, "");
        switch (path)
        {
            case "/api/Common/GetListSchoolPrivate":
                var school = data["school"].DeepClone();
                school["apiUrl"] = origin;
                return Ok(new JsonArray(school));
            case "/api/Common/AppVersion":
                return Ok(data["appVersion"].DeepClone());
            case "/api/Account/ChangePhoneCaptcha":
                if (Find(Arr("users"), "phone", Arg("mobile")) == null) return Fail("手机号未注册");
                captchas[Arg("mobile")] = SentCaptchas[Arg("mobile")] = Random.Shared.Next(100000, 1000000).ToString();
                Console.WriteLine("captcha for " + Arg("mobile") + ": " + captchas[Arg("mobile")]);
                return Ok("");
            case "/api/Account/ReSetpass":
                {
                    if (!captchas.TryGetValue(Arg("mobile"), out var c) || c != Arg("captcha")) return Fail("验证码不正确");
                    if (Arg("pass") == "Empty") return Ok("");
                    Find(Arr("users"), "phone", Arg("mobile"))["password"] = Arg("pass");
                    captchas.Remove(Arg("mobile"));
                    return Ok("");
                }
            case "/Token":
                {
                    var u = Find(Arr("users"), "phone", Arg("username"));
                    if (Arg("grant_type") != "password" || u == null || S(u["password"]) != Arg("password"))
                        return new JsonObject { ["error"] = "用户名或密码错误" };
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = u;
                    return new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 86400 };
                }
        }

        // uploads posted by the program's WebClient carry no token: the user id is in the query
        bool webClientUpload = path == "/api/CloudPan/PanUploadFiles" || path == "/api/CloudPan/ClassPanUploadFiles" || path == "/api/CloudPan/SchoolPanUploadFiles";
        JsonObject user = null;
        string auth = req.Headers.Authorization.ToString();
        string tok = auth.StartsWith("Bearer ") ? auth.Substring(7) : Arg("Token");
        if (!tokens.TryGetValue(tok, out user) && webClientUpload)
            user = Find(Arr("users"), "id", Arg("userid"));
        if (user == null) return Fail("未登录或令牌无效");
        string uid = S(user["id"]);
        var mine = user["teachClass"].AsArray().Select(c => S(c)).ToList();

        switch (path)
        {
            case "/api/Account/CurrentInfo":
                {
                    var d = new JsonObject();
                    foreach (var k in new[] { "id", "name", "sex", "birthday", "address", "image" }) d[k] = user[k].DeepClone();
                    d["mobile"] = S(user["phone"]);
                    d["teachClass"] = List(mine.Select(c => (JsonNode)new JsonObject { ["classId"] = int.Parse(c), ["schoolId"] = data["school"]["id"].DeepClone(), ["className"] = S(Find(Arr("classes"), "classId", c)["className"]) }));
                    d["studentClass"] = new JsonArray();
                    d["studentMyClass"] = new JsonArray();
                    return Ok(d);
                }
            case "/api/Account/CurrentSchoolRole":
                return Ok(new JsonArray(new JsonObject { ["school_id"] = data["school"]["id"].DeepClone(), ["school_name"] = data["school"]["school_name"].DeepClone(), ["usertype"] = new JsonArray("teacher") }));
            case "/api/Account/ZXEditUserInfo":
                if (Arg("user_id") != uid) return Fail("只能修改自己的资料");
                foreach (var k in new[] { "name", "address" }) if (a.ContainsKey(k)) user[k] = Arg(k);
                if (int.TryParse(Arg("sex"), out int sex)) user["sex"] = sex;
                if (a.ContainsKey("face")) user["image"] = Arg("face");
                return Ok("");
            case "/api/Account/ZXChangePassword":
                if (S(user["password"]) != Arg("oldPassword")) return Fail("原密码不正确");
                if (Arg("newPassword") == "" || Arg("newPassword") != Arg("confirmPassword")) return Fail("两次密码不一致");
                user["password"] = Arg("newPassword");
                return Ok("");
            case "/api/Common/UploadFile":
                {
                    if (upload.bytes == null) return Fail("没有文件");
                    string guid = Guid.NewGuid().ToString("N");
                    blobs[guid] = upload;
                    return Ok(new JsonArray(origin + "/upload/" + guid + Path.GetExtension(upload.name)));
                }
            case "/api/School/ClassRoomList":
                return Ok(List(Arr("classes").Select(c => { var x = c.DeepClone(); x["schoolId"] = data["school"]["id"].DeepClone(); x["state"] = 1; return x; })));
            case "/api/School/ShoolGroupClass":
                return Ok(List(Arr("groups").Select(g => (JsonNode)new JsonObject { ["school_id"] = data["school"]["id"].DeepClone(), ["school_name"] = data["school"]["school_name"].DeepClone(), ["group_id"] = g["group_id"].DeepClone(), ["group_name"] = g["group_name"].DeepClone(), ["isClass"] = g["isClass"].DeepClone() })));
            case "/api/School/GroupTeacherList":
                {
                    var g = Find(Arr("groups"), "group_id", Arg("GroupId"));
                    if (g == null) return Fail("分组不存在");
                    return Ok(List((g["teachers"]?.AsArray() ?? new JsonArray()).Select(t => Find(Arr("users"), "id", S(t))).Select(t => (JsonNode)new JsonObject { ["face"] = S(t["image"]), ["user_id"] = S(t["id"]), ["school_id"] = data["school"]["id"].DeepClone(), ["teacher_id"] = int.Parse(S(t["id"])), ["name"] = S(t["name"]), ["teacher_mobile"] = S(t["phone"]) })));
                }
            case "/api/School/ClassRoomMembers":
                if (!mine.Contains(Arg("classId"))) return Fail("没有权限获取该班级信息");
                return Ok(List(Arr("students").Where(s => S(s["classId"]) == Arg("classId")).Select(s => (JsonNode)new JsonObject { ["id"] = S(s["id"]), ["name"] = S(s["name"]), ["headImage"] = "", ["studentNo"] = S(s["studentNo"]), ["type"] = 2 })));
            case "/api/School/ClassParentList":
                if (!mine.Contains(Arg("ClassId"))) return Fail("没有权限获取该班级信息");
                return Ok(List(Arr("students").Where(s => S(s["classId"]) == Arg("ClassId")).Select(s => { var p = s["parent"].DeepClone(); p["face"] = ""; p["student_id"] = int.Parse(S(s["id"])); return p; })));
            case "/api/School/GetCusGroupLevelJson":
                return Ok(List(Arr("customGroups").Where(g => S(g["usertype"]) == Arg("usertype")).Select(g => (JsonNode)new JsonObject { ["schoolId"] = data["school"]["id"].DeepClone(), ["typeId"] = g["usertype"].DeepClone(), ["groupId"] = g["groupId"].DeepClone(), ["groupName"] = g["groupName"].DeepClone(), ["childs"] = new JsonArray() })));
            case "/api/School/GetCusGroupMember":
                {
                    var g = Find(Arr("customGroups"), "groupId", Arg("GroupId"));
                    if (g == null) return Fail("分组不存在");
                    int n = 0;
                    return Ok(List(g["members"].AsArray().Select(m => (JsonNode)new JsonObject { ["id"] = ++n, ["cusGroupId"] = g["groupId"].DeepClone(), ["userId"] = S(m), ["name"] = NameOf(S(m)), ["face"] = "" })));
                }
            case "/api/OpenCourse/GetMyElectiveStudent":
                return Ok(List(Arr("courses").Where(c => S(c["teacher"]) == uid).Select(c => (JsonNode)new JsonObject { ["id"] = c["id"].DeepClone(), ["subject_name"] = c["subject_name"].DeepClone(), ["roomName"] = c["roomName"].DeepClone(), ["studentCount"] = c["students"].AsArray().Count })));
            case "/api/OpenCourse/GetMyStudentCourseResult":
                {
                    var c = Find(Arr("courses"), "id", Arg("courseid"));
                    if (c == null) return Fail("课程不存在");
                    var list = List(c["students"].AsArray().Select(id => Find(Arr("students"), "id", S(id))).Select(s => (JsonNode)new JsonObject
                    {
                        ["studentName"] = S(s["name"]), ["studentUserId"] = S(s["id"]), ["studentId"] = int.Parse(S(s["id"])), ["classId"] = s["classId"].DeepClone(),
                        ["class_name"] = S(Find(Arr("classes"), "classId", S(s["classId"]))["className"]),
                        ["parentName"] = S(s["parent"]["name"]), ["parentUserId"] = S(s["parent"]["user_id"]), ["parentMobile"] = S(s["parent"]["parent_mobile"])
                    }));
                    return Ok(new JsonObject { ["studentList"] = list, ["pageCount"] = 1, ["pageIndex"] = 1, ["pageSize"] = list.Count });
                }
            case "/api/Task/GetListPageTask":
                {
                    var all = Arr("tasks").Where(t => S(t["owner"]) == uid && S(t["status"]) == Arg("status")).ToList();
                    int size = int.TryParse(Arg("pageSize"), out int ps) && ps > 0 ? ps : 10;
                    int index = int.TryParse(Arg("pageIndex"), out int pi) && pi > 0 ? pi : 1;
                    var page = all.Skip((index - 1) * size).Take(size).Select(t => (JsonNode)new JsonObject
                    {
                        ["taskName"] = S(t["taskName"]),
                        ["remindBody"] = new JsonObject { ["NoticeType"] = S(t["NoticeType"]), ["ApprovalId"] = t["ApprovalId"].DeepClone() }.ToJsonString()
                    });
                    return Ok(new JsonObject { ["pageCount"] = (all.Count + size - 1) / size, ["recordCount"] = all.Count, ["dataList"] = List(page) });
                }
            case "/api/Common/GetUserMenuList":
                return Ok(Arr("menus").DeepClone());
        }
        return Disk(path, a, uid, mine, upload, origin) ?? Fail("没有这个接口: " + path);
    }

    string NameOf(string id)
    {
        var u = Find(Arr("users"), "id", id);
        if (u != null) return S(u["name"]);
        var s = Find(Arr("students"), "id", id);
        if (s != null) return S(s["name"]);
        var p = Arr("students").FirstOrDefault(x => S(x["parent"]["user_id"]) == id);
        return p == null ? id : S(p["parent"]["name"]);
    }

    /// <summary>Cloud disk: 1 personal (owner = user), 2 class (owner class), 3 school. Sizes are in KB.</summary>
    JsonNode Disk(string path, Dictionary<string, string> a, string uid, List<string> mine, (string name, byte[] bytes) upload, string origin)
    {
        string Arg(string k) => a.GetValueOrDefault(k, "");
        string now = DateTime.Now.ToString("s");
        bool Mine(JsonNode x) => S(x["ownnerType"]) == "1" ? S(x["ownnerId"]) == uid : S(x["ownnerType"]) == "2" ? mine.Contains(S(x["ownnerClass"])) : true;
        IEnumerable<JsonNode> Folders(int kind, string cls) => Arr("folders").Where(f => S(f["ownnerType"]) == kind.ToString() && Mine(f) && (kind != 2 || S(f["ownnerClass"]) == cls));
        IEnumerable<JsonNode> Files(int kind, string cls) => Arr("files").Where(f => S(f["ownnerType"]) == kind.ToString() && Mine(f) && (kind != 2 || S(f["ownnerClass"]) == cls));
        string Cls() => Arg("classId") is var c && c != "" && c != "0" ? c : mine.FirstOrDefault() ?? "0";
        JsonObject Tree(JsonNode f) => new JsonObject
        {
            ["id"] = f["id"].DeepClone(), ["pid"] = f["pid"].DeepClone(), ["folderName"] = S(f["folderName"]), ["createTime"] = S(f["createTime"]),
            ["ownnerId"] = S(f["ownnerId"]), ["ownnerType"] = f["ownnerType"].DeepClone(), ["ownnerClass"] = S(f["ownnerClass"]), ["state"] = 0,
            ["childFolders"] = List(Arr("folders").Where(c => S(c["pid"]) == S(f["id"])).Select(c => (JsonNode)Tree(c))),
        };
        JsonObject Search(int kind, string cls)
        {
            var folders = Folders(kind, cls);
            var files = Files(kind, cls);
            if (Arg("search") == "99")
            {
                folders = folders.Where(f => S(f["folderName"]).Contains(Arg("keyword")));
                files = files.Where(f => S(f["fileName"]).Contains(Arg("keyword")));
            }
            var d = new JsonObject
            {
                ["keyword"] = Arg("keyword"), ["pid"] = Arg("folderId"),
                ["files"] = List(files.Select(f => f.DeepClone())), ["folders"] = List(folders.Select(f => (JsonNode)Tree(f))),
            };
            var reply = Ok(d);
            // an empty folder listing answers status 0; a search answers 1, with empty lists when nothing matches
            if (Arg("search") != "99" && d["files"].AsArray().Count == 0 && d["folders"].AsArray().Count == 0) reply["status"] = 0;
            return reply;
        }
        JsonObject Pan(int kind, string cls)
        {
            var files = Files(kind, cls).ToList();
            return new JsonObject
            {
                ["usedSize"] = files.Sum(f => (double)f["fileSize"]).ToString("F2"), ["totalSize"] = "1048576", ["fileCount"] = files.Count,
                ["fileList"] = List(files.Select(f => (JsonNode)new JsonObject
                {
                    ["guid"] = S(f["guid"]), ["fileName"] = S(f["fileName"]), ["fileSize"] = ((double)f["fileSize"]).ToString("F2"), ["fileType"] = f["fileType"].DeepClone(),
                    ["folderID"] = f["folderID"].DeepClone(), ["fileUrl"] = S(f["ossUrl"]), ["createTime"] = S(f["createTime"]), ["ownnerID"] = S(f["ownnerId"]),
                    ["ownnerClass"] = int.Parse(S(f["ownnerClass"])), ["ownnerType"] = f["ownnerType"].DeepClone(),
                })),
                ["folderList"] = List(Folders(kind, cls).Select(f => (JsonNode)new JsonObject
                {
                    ["id"] = f["id"].DeepClone(), ["pid"] = f["pid"].DeepClone(), ["folderName"] = S(f["folderName"]), ["ownnerID"] = S(f["ownnerId"]),
                    ["ownnerType"] = f["ownnerType"].DeepClone(), ["ownnerClass"] = int.Parse(S(f["ownnerClass"])), ["createTime"] = S(f["createTime"]),
                })),
                ["userId"] = uid, ["classId"] = int.Parse(cls), ["className"] = S(Find(Arr("classes"), "classId", cls)?["className"]),
                ["schoolId"] = data["school"]["id"].DeepClone(), ["schoolName"] = S(data["school"]["school_name"]),
            };
        }
        JsonObject NewFolder(int kind, string cls)
        {
            if (Arg("folderName").Trim() == "") return Fail("文件夹名称不能为空");
            Arr("folders").Add(new JsonObject { ["id"] = ++nextId, ["pid"] = int.TryParse(Arg("pid"), out int pid) ? pid : 0, ["folderName"] = Arg("folderName"), ["ownnerType"] = kind, ["ownnerId"] = uid, ["ownnerClass"] = cls, ["createTime"] = now });
            return Ok(nextId);
        }
        JsonObject Confirm(int kind, string cls, string guid)
        {
            if (!pending.Remove(guid)) return Fail("没有这个上传");
            var blob = blobs[guid];
            Arr("files").Add(new JsonObject
            {
                ["id"] = ++nextId, ["guid"] = guid, ["fileName"] = blob.name, ["fileSize"] = blob.bytes.Length / 1024.0, ["fileType"] = 0, ["createTime"] = now,
                ["ossUrl"] = origin + "/Filedown/YunFileDown?guid=" + guid, ["ownnerId"] = uid, ["ownnerType"] = kind, ["ownnerClass"] = cls,
                ["ownnerName"] = NameOf(uid), ["folderID"] = int.TryParse(Arg("folderId"), out int folder) ? folder : 0, ["state"] = 0,
            });
            return Ok(nextId);
        }
        JsonNode File(string key) => Arr("files").FirstOrDefault(f => (S(f["id"]) == key || S(f["guid"]) == key) && Mine(f));
        JsonNode Folder(string id) => Arr("folders").FirstOrDefault(f => S(f["id"]) == id && Mine(f));
        void MoveOrCopy(JsonNode file, string target, bool copy)
        {
            if (!copy) { file["folderID"] = int.Parse(target); return; }
            var twin = file.DeepClone();
            string guid = Guid.NewGuid().ToString("N");
            blobs[guid] = blobs[S(file["guid"])];
            twin["id"] = ++nextId;
            twin["guid"] = guid;
            twin["ossUrl"] = origin + "/Filedown/YunFileDown?guid=" + guid;
            twin["folderID"] = int.Parse(target);
            Arr("files").Add(twin);
        }
        void DeleteFolder(JsonNode folder)
        {
            foreach (var child in Arr("folders").Where(c => S(c["pid"]) == S(folder["id"])).ToList()) DeleteFolder(child);
            foreach (var f in Arr("files").Where(f => S(f["folderID"]) == S(folder["id"]) && S(f["ownnerType"]) == S(folder["ownnerType"])).ToList()) Arr("files").Remove(f);
            Arr("folders").Remove(folder);
        }
        IEnumerable<string> Ids(string key) => Arg(key).Split(',', StringSplitOptions.RemoveEmptyEntries);

        switch (path)
        {
            case "/api/YunPan/GetMyYunPan":
            case "/api/YunPan/GetMyYunPanNew":
                {
                    var d = new JsonObject
                    {
                        ["personalPanTab"] = new JsonObject { ["name"] = "个人云盘", ["panType"] = 1, ["personPan"] = Pan(1, "0") },
                        ["publicPanTab"] = new JsonObject { ["name"] = "班级云盘", ["panType"] = 2, ["classPanList"] = List(mine.Select(c => (JsonNode)Pan(2, c))) },
                    };
                    if (path.EndsWith("New")) d["schoolPanTab"] = new JsonObject { ["name"] = "学校云盘", ["panType"] = 3, ["schoolPan"] = Pan(3, "0") };
                    return Ok(d);
                }
            case "/api/CloudPan/Personal":
                return Search(1, "0");
            case "/api/CloudPan/PublicInfo":
                {
                    if (!mine.Contains(Cls())) return Fail("没有权限获取该班级信息");
                    var reply = Search(2, Cls());
                    reply["data"] = new JsonObject
                    {
                        ["classes"] = List(mine.Select(c => (JsonNode)new JsonObject { ["classId"] = int.Parse(c), ["className"] = S(Find(Arr("classes"), "classId", c)["className"]) })),
                        ["classPan"] = reply["data"].DeepClone(),
                    };
                    reply["status"] = 1;
                    return reply;
                }
            case "/api/CloudPan/SchoolCloudPan":
                return Search(3, "0");
            case "/api/CloudPan/ProAddFolder":
                return Arg("ownnerType") == "2" ? (mine.Contains(Arg("OwnnerClass")) ? NewFolder(2, Arg("OwnnerClass")) : Fail("没有权限")) : NewFolder(1, "0");
            case "/api/CloudPan/AddSchoolFolder":
                return NewFolder(3, "0");
            case "/api/CloudPan/ProEditFolder":
                {
                    var folder = Folder(Arg("id"));
                    if (folder == null) return Fail("文件夹不存在");
                    if (Arg("folderName").Trim() == "") return Fail("文件夹名称不能为空");
                    folder["folderName"] = Arg("folderName");
                    return Ok("");
                }
            case "/api/CloudPan/ProDelete":
            case "/api/CloudPan/SchoolFileDelete":
                {
                    var files = Ids("ids").Select(File).Where(f => f != null).ToList();
                    if (files.Count == 0) return Fail("文件不存在");
                    foreach (var f in files) Arr("files").Remove(f);
                    return Ok("");
                }
            case "/api/CloudPan/ProDeleteFolder":
            case "/api/CloudPan/DeleteSchoolFolder":
                {
                    var folders = Ids("ids").Select(Folder).Where(f => f != null).ToList();
                    if (folders.Count == 0) return Fail("文件夹不存在");
                    foreach (var f in folders) DeleteFolder(f);
                    return Ok("");
                }
            case "/api/CloudPan/MoveOrCopy":
                {
                    string target = Arg("ClassIds").Split(',').Last();
                    if (!int.TryParse(target, out _)) return Fail("目标文件夹不正确");
                    foreach (string id in Ids("FileIds"))
                    {
                        var file = File(id);
                        if (file != null) MoveOrCopy(file, target, Arg("IsCopy") == "true");
                        else if (Folder(id) is JsonNode folder && Arg("IsCopy") != "true" && id != target) folder["pid"] = int.Parse(target);
                    }
                    return Ok("");
                }
            case "/api/YunPan/FileMoveTo":
                {
                    var file = File(Arg("fileGuid"));
                    if (file == null || !int.TryParse(Arg("folderId"), out _)) return Fail("文件不存在");
                    MoveOrCopy(file, Arg("folderId"), Arg("isMove") != "true");
                    return Ok("");
                }
            case "/api/CloudPan/PanUploadFiles":
            case "/api/CloudPan/ClassPanUploadFiles":
            case "/api/CloudPan/SchoolPanUploadFiles":
                {
                    if (upload.bytes == null) return Fail("没有文件");
                    string guid = Guid.NewGuid().ToString("N");
                    blobs[guid] = upload;
                    pending.Add(guid);
                    return Ok(new JsonObject
                    {
                        ["id"] = 0, ["guid"] = guid, ["fileName"] = upload.name, ["fileSize"] = upload.bytes.Length / 1024.0, ["fileType"] = 0, ["createTime"] = now,
                        ["fileUrl"] = origin + "/Filedown/YunFileDown?guid=" + guid, ["oSSMD5"] = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(upload.bytes)),
                        ["oSSUrl"] = origin + "/Filedown/YunFileDown?guid=" + guid, ["ownnerId"] = uid, ["ownnerType"] = path.Contains("Class") ? 2 : path.Contains("School") ? 3 : 1,
                        ["state"] = 0, ["folderID"] = 0, ["delTime"] = "0001-01-01T00:00:00",
                    });
                }
            case "/api/CloudPan/ProUploadFiles":
                return Confirm(1, "0", Arg("guid"));
            case "/api/CloudPan/UploadFiles":
                return mine.Contains(Arg("ClassId")) ? Confirm(2, Arg("ClassId"), Arg("guid")) : Fail("没有权限");
            case "/api/CloudPan/SchoolUploadFiles":
                return Confirm(3, "0", Arg("Guid"));
        }
        return null;
    }
}
