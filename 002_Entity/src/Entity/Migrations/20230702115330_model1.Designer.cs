using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Entity.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20230702115330_model1")]
    public partial class model1 : Migration
    {
    }
}
