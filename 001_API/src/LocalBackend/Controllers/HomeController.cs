/*
 * Returns the Index view of this MVC controller.
 */
using Microsoft.AspNetCore.Mvc;

namespace LocalBackend.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
