/*
 * Lets Web API actions receive DevExtreme data-source load options. The attribute routes binding
 * of DataSourceLoadOptions to the binder, which fills a new instance from request values looked up
 * by key.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.Helpers;
using System.Web.Http.Controllers;
using System.Web.Http.ModelBinding;

namespace CyveNo.Models
{
    [ModelBinder(typeof(DataSourceLoadOptionsHttpBinder))]
    public class DataSourceLoadOptions : DataSourceLoadOptionsBase
    {

    }
    public class DataSourceLoadOptionsHttpBinder : IModelBinder
    {
        public bool BindModel(HttpActionContext actionContext, ModelBindingContext bindingContext)
        {
            DataSourceLoadOptions loadOptions = new DataSourceLoadOptions();
            // A key that is absent yields null instead of throwing, and binding always reports
            // success.
            DataSourceLoadOptionsParser.Parse(loadOptions, key => bindingContext.ValueProvider.GetValue(key)?.AttemptedValue);
            bindingContext.Model = loadOptions;
            return true;
        }
    }
}
