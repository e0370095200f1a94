namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class FeatureResponse
    {
        public FeatureAsEnum Feature { get; set; }

        public MyPerformanceDataResponse PerformanceData { get; set; }

        public List<MyDataTodoItem> MyTodoItems { get; set; }

        public List<MyOpenObject> MyOpenObjects { get; set; }

        public List<AbsenceInformation> AbsenceInformations { get; set; }

        public FeatureResponse()
        {
        }

        /// <summary>
        /// The four overloads differ only in the type of the second argument, and that type picks
        /// the payload. A bare null there matches all four and fails to compile unless it is cast.
        /// </summary>
        public FeatureResponse(FeatureAsEnum feature, List<MyOpenObject> myOpenObjects)
        {
            this.Feature = feature;
            this.MyOpenObjects = myOpenObjects;
        }

        public FeatureResponse(FeatureAsEnum feature, List<AbsenceInformation> absenceInformations)
        {
            this.Feature = feature;
            this.AbsenceInformations = absenceInformations;
        }

        public FeatureResponse(FeatureAsEnum feature, List<MyDataTodoItem> myTodoItems)
        {
            this.Feature = feature;
            this.MyTodoItems = myTodoItems;
        }

        public FeatureResponse(FeatureAsEnum feature, MyPerformanceDataResponse performanceData)
        {
            this.Feature = feature;
            this.PerformanceData = performanceData;
        }
    }
}
